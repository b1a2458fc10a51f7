/// <summary>
/// The names the settings menu shows for each global setting.
/// </summary>
public static class rwGlobalSettingsConfig
{
    /// <summary>
    /// Returns the upper-case label for one setting, picked by a switch with one case per listed
    /// value. Each label is a fixed literal, so it does not change with language or current value.
    /// </summary>
    public static string GetDescriptionText(rwGlobalSettings setting)
    {
        // Each case returns at once, so the first matching case decides the label and no case
        // falls through to another.
        switch (setting)
        {
            case rwGlobalSettings.enable_audio:
                return "SOUND EFFECTS";
            case rwGlobalSettings.enable_music:
                return "MUSIC";
            case rwGlobalSettings.use_capture_cameras:
                return "CAPTURE CAMERAS";
            case rwGlobalSettings.blow_up_losing_team:
                return "BLOW UP LOSING TEAM";
            case rwGlobalSettings.audio_volume:
                return "SOUND VOLUME";
            case rwGlobalSettings.music_volume:
                return "MUSIC VOLUME";
            case rwGlobalSettings.emote_mod_time:
                return "EMOTE TIME";
            case rwGlobalSettings.fullscreen:
                return "FULLSCREEN";
            case rwGlobalSettings.screen_resolution:
                return "RESOLUTION";
            case rwGlobalSettings.match_time:
                return "MATCH TIME";
            case rwGlobalSettings.mods_enabled:
                return "MODS";
            case rwGlobalSettings.mod_spawn_time:
                return "MOD SPAWN TIME";
            case rwGlobalSettings.player_speed_mod:
                return "PLAYER SPEED";
            case rwGlobalSettings.jump_mod:
                return "JUMP HEIGHT";
            case rwGlobalSettings.gravity_mod:
                return "GRAVITY";
            case rwGlobalSettings.spawn_delay:
                return "RESPAWN DELAY";
            case rwGlobalSettings.ball_weight_mod:
                return "BALL WEIGHT";
            case rwGlobalSettings.rumble_enabled:
                return "RUMBLE";
            case rwGlobalSettings.show_controls:
                return "SHOW CONTROLS";
            case rwGlobalSettings.reset_settings:
                return "RESET SETTINGS";
        }

        // Any value without a case here gets an empty string rather than an exception, so the menu
        // shows a blank label for it.
        return string.Empty;
    }
}
