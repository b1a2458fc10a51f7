/*
 * Keeps the global settings for the whole game in the static Settings, loaded by LoadConfig from
 * the player's "settings" JSON and written back on every change. Settings the settings menu can
 * show are changed through AdjustSetting (stepped values), AdjustResolution and ToggleSetting
 * (switches, and reset_settings which puts every global setting back to its default). The match
 * settings (match time, mods, speeds...) belong to the chosen game mode: they are changed on it
 * and written to its "modes/<name>" config, which the mode reads when it is chosen.
 */
using UnityEngine;

public class rwSettingsManager : MonoBehaviour
{
    /// <summary>
    /// Built by the field initializer, so Settings already holds defaults (including the screen
    /// size at the time the class is first used) before LoadConfig runs; every reader shares this
    /// one instance.
    /// </summary>
    private static GameSettings settings = new GameSettings();
    public static GameSettings Settings
    {
        get { return settings; }
    }

    /// <summary>
    /// Load starts from SetDefaults, so calling this again drops any unsaved in-memory change and
    /// any key missing from the file falls back to its default rather than to the previous value.
    /// </summary>
    public static void LoadConfig()
    {
        settings.Load();
    }

    /// <summary>
    /// A last write on quit, on top of the writes that follow each menu change.
    /// </summary>
    void OnApplicationQuit()
    {
        settings.Save();
    }

    public class GameSettings
    {
        private const string configName = "settings";
        /// <summary>
        /// One menu step: adjustAmt 1 moves a volume by 0.1 (0.8 to 0.9). The emote step of 0.25 is
        /// also its lower clamp in AdjustSetting.
        /// </summary>
        private const float volumeStep = 0.1f;
        private const float emoteStep = 0.25f;

        /// <summary>
        /// Created by Load or, if Load never ran, by the first Save; Save rewrites every key into
        /// it before each write.
        /// </summary>
        private rwJSONObj configFile;

        private bool enableAudio;
        private bool enableMusic;
        private bool useCaptureCameras;
        private bool blowUpLosingTeam;
        private bool fullscreen;
        private bool rumbleEnabled;
        private float audioVolume;
        private float musicVolume;
        private float emoteDurationMod;
        private int screenWidth;
        private int screenHeight;
        /// <summary>
        /// SetDefaults, Load and Save never touch it, so it is never read from or written to the
        /// config file and always keeps this initializer value.
        /// </summary>
        private Vector3 baseGravity = new Vector3(0.0f, -9.81f, 0.0f);

        public GameSettings()
        {
            SetDefaults();
        }

        #region values
        public bool EnableAudio { get { return enableAudio; } }
        public bool EnableMusic { get { return enableMusic; } }
        public bool UseCaptureCameras { get { return useCaptureCameras; } }
        public bool BlowUpLosingTeam { get { return blowUpLosingTeam; } }
        public float AudioVolume { get { return audioVolume; } }
        public float MusicVolume { get { return musicVolume; } }
        // how long an emote bubble stays up, in seconds
        public float EmoteDurationMod { get { return emoteDurationMod; } }
        public Vector3 BaseGravity { get { return baseGravity; } }
        #endregion

        #region load and save
        /// <summary>
        /// Fullscreen and size come from Screen at call time, so the default resolution is whatever
        /// the game is running at now; reset_settings therefore keeps the current resolution
        /// instead of choosing a fixed one.
        /// </summary>
        private void SetDefaults()
        {
            enableAudio = true;
            enableMusic = true;
            useCaptureCameras = false;
            blowUpLosingTeam = true;
            fullscreen = Screen.fullScreen;
            rumbleEnabled = true;
            audioVolume = 1.0f;
            musicVolume = 0.8f;
            emoteDurationMod = 1.5f;
            screenWidth = Screen.width;
            screenHeight = Screen.height;
        }

        /// <summary>
        /// The order matters: defaults first, then file values override them, then the screen is
        /// applied, then Save writes the merged result back so that a new or partial file gains
        /// every key.
        /// </summary>
        public void Load()
        {
            SetDefaults();

            configFile = rwJSONUtils.GetJSON(configName, true);
            if (configFile == null)
            {
                // A new file has no keys, so every Read below returns the default just set.
                configFile = rwJSONUtils.CreateJSONAt(configName, true);
            }

            enableAudio = ReadBool(rwGlobalSettings.enable_audio.ToString(), enableAudio);
            enableMusic = ReadBool(rwGlobalSettings.enable_music.ToString(), enableMusic);
            useCaptureCameras = ReadBool(rwGlobalSettings.use_capture_cameras.ToString(), useCaptureCameras);
            blowUpLosingTeam = ReadBool(rwGlobalSettings.blow_up_losing_team.ToString(), blowUpLosingTeam);
            fullscreen = ReadBool(rwGlobalSettings.fullscreen.ToString(), fullscreen);
            rumbleEnabled = ReadBool(rwGlobalSettings.rumble_enabled.ToString(), rumbleEnabled);
            audioVolume = ReadFloat(rwGlobalSettings.audio_volume.ToString(), audioVolume);
            musicVolume = ReadFloat(rwGlobalSettings.music_volume.ToString(), musicVolume);
            emoteDurationMod = ReadFloat(rwGlobalSettings.emote_mod_time.ToString(), emoteDurationMod);
            // Screen size uses these two literal keys; the single screen_resolution menu entry
            // maps onto this pair.
            screenWidth = ReadInt("screen_width", screenWidth);
            screenHeight = ReadInt("screen_height", screenHeight);

            ApplyScreen();
            Save();
            Debug.LogFormat("Settings loaded: music {0}, audio {1}", enableMusic, enableAudio);
        }

        private bool ReadBool(string key, bool fallback)
        {
            bool value;
            // Returns fallback whenever TryGetBool reports failure, so a missing key never throws.
            // ReadInt and ReadFloat below follow the same rule.
            return configFile.TryGetBool(key, out value) ? value : fallback;
        }

        private int ReadInt(string key, int fallback)
        {
            int value;
            return configFile.TryGetInt(key, out value) ? value : fallback;
        }

        private float ReadFloat(string key, float fallback)
        {
            float value;
            return configFile.TryGetFloat(key, out value) ? value : fallback;
        }

        /// <summary>
        /// Returns what rwJSONUtils.SaveJSON reports; callers in this class ignore the result.
        /// </summary>
        public bool Save()
        {
            if (configFile == null)
            {
                configFile = rwJSONUtils.CreateJSONAt(configName, true);
            }

            configFile.SetAsBool(rwGlobalSettings.enable_audio.ToString(), enableAudio);
            configFile.SetAsBool(rwGlobalSettings.enable_music.ToString(), enableMusic);
            configFile.SetAsBool(rwGlobalSettings.use_capture_cameras.ToString(), useCaptureCameras);
            configFile.SetAsBool(rwGlobalSettings.blow_up_losing_team.ToString(), blowUpLosingTeam);
            configFile.SetAsBool(rwGlobalSettings.fullscreen.ToString(), fullscreen);
            configFile.SetAsBool(rwGlobalSettings.rumble_enabled.ToString(), rumbleEnabled);
            configFile.SetAsFloat(rwGlobalSettings.audio_volume.ToString(), audioVolume);
            configFile.SetAsFloat(rwGlobalSettings.music_volume.ToString(), musicVolume);
            configFile.SetAsFloat(rwGlobalSettings.emote_mod_time.ToString(), emoteDurationMod);
            configFile.SetAsInt("screen_width", screenWidth);
            configFile.SetAsInt("screen_height", screenHeight);

            return rwJSONUtils.SaveJSON(configFile);
        }

        private void ApplyScreen()
        {
            // If the stored size is zero or negative, only the fullscreen flag is changed and the
            // resolution is left as it is.
            if (screenWidth > 0 && screenHeight > 0)
            {
                Screen.SetResolution(screenWidth, screenHeight, fullscreen);
            }
            else
            {
                Screen.fullScreen = fullscreen;
            }
        }
        #endregion

        #region menu
        /// <summary>
        /// Tells the menu how to present an entry. The match settings appear here even though their
        /// values live on the game mode.
        /// </summary>
        public rwSettingsType GetSettingsTypeFor(rwGlobalSettings setting)
        {
            switch (setting)
            {
                case rwGlobalSettings.enable_audio:
                case rwGlobalSettings.enable_music:
                case rwGlobalSettings.use_capture_cameras:
                case rwGlobalSettings.blow_up_losing_team:
                case rwGlobalSettings.fullscreen:
                case rwGlobalSettings.mods_enabled:
                case rwGlobalSettings.rumble_enabled:
                case rwGlobalSettings.reset_settings:
                    return rwSettingsType.BOOL;
                case rwGlobalSettings.audio_volume:
                case rwGlobalSettings.music_volume:
                case rwGlobalSettings.emote_mod_time:
                case rwGlobalSettings.match_time:
                case rwGlobalSettings.mod_spawn_time:
                case rwGlobalSettings.player_speed_mod:
                case rwGlobalSettings.jump_mod:
                case rwGlobalSettings.gravity_mod:
                case rwGlobalSettings.spawn_delay:
                case rwGlobalSettings.ball_weight_mod:
                    return rwSettingsType.INT;
                case rwGlobalSettings.screen_resolution:
                    return rwSettingsType.RESOLUTION;
            }

            // none and show_controls hold no value
            return rwSettingsType.FLOAT;
        }

        // steps the setting by adjustAmt steps and returns its new value
        public float AdjustSetting(rwGlobalSettings setting, float adjustAmt)
        {
            // Stays 0 when the setting falls through to the game mode and no mode exists.
            float result = 0.0f;

            switch (setting)
            {
                case rwGlobalSettings.audio_volume:
                    // For example, 0.95 plus one step gives 1.05, which is clamped to 1.0; from
                    // 0.8, an adjustAmt of -3 gives 0.5.
                    audioVolume = Mathf.Clamp01(audioVolume + adjustAmt * volumeStep);
                    result = audioVolume;
                    break;
                case rwGlobalSettings.music_volume:
                    musicVolume = Mathf.Clamp01(musicVolume + adjustAmt * volumeStep);
                    result = musicVolume;
                    break;
                case rwGlobalSettings.emote_mod_time:
                    // For example, 1.5 with adjustAmt -6 gives 0, which is clamped to 0.25; the
                    // top is 5 seconds.
                    emoteDurationMod = Mathf.Clamp(emoteDurationMod + adjustAmt * emoteStep, emoteStep, 5.0f);
                    result = emoteDurationMod;
                    break;
                // Any other setting is stepped by the game mode and written to its mode config.
                // The method returns before the global Save because no global value changed;
                // without a game mode nothing is stepped or saved.
                default:
                    rwGameMode gameMode = GetGameMode();
                    if (gameMode != null)
                    {
                        result = gameMode.AdjustSetting(setting, adjustAmt);
                        SaveModeSetting(gameMode, setting, result);
                    }
                    return result;
            }

            Save();
            return result;
        }

        public void AdjustResolution(float adjustAmt)
        {
            Resolution[] resolutions = Screen.resolutions;
            // With no resolutions reported, the stored size and the screen stay unchanged.
            if (resolutions.Length == 0)
            {
                return;
            }

            // Stays -1 when the stored size is not in the list, for example a custom window size.
            int current = -1;
            for (int i = 0; i < resolutions.Length; ++i)
            {
                if (resolutions[i].width == screenWidth && resolutions[i].height == screenHeight)
                {
                    current = i;
                    break;
                }
            }

            // When the current size was not found, the choice falls to resolutions[0] whatever the
            // direction.
            int next = 0;
            if (current >= 0)
            {
                // Only the sign of adjustAmt counts: any positive value moves up one entry, and
                // zero or a negative value moves down one. The result is clamped at both ends, so
                // +1 at the last entry stays there.
                next = Mathf.Clamp(current + ((adjustAmt > 0.0f) ? 1 : -1), 0, resolutions.Length - 1);
            }

            screenWidth = resolutions[next].width;
            screenHeight = resolutions[next].height;
            ApplyScreen();
            Save();
        }

        // flips a switch and returns its new state; reset_settings restores the defaults
        public bool ToggleSetting(rwGlobalSettings setting)
        {
            bool result = false;

            switch (setting)
            {
                case rwGlobalSettings.enable_audio:
                    enableAudio = !enableAudio;
                    result = enableAudio;
                    break;
                case rwGlobalSettings.enable_music:
                    enableMusic = !enableMusic;
                    result = enableMusic;
                    break;
                case rwGlobalSettings.use_capture_cameras:
                    useCaptureCameras = !useCaptureCameras;
                    result = useCaptureCameras;
                    break;
                case rwGlobalSettings.blow_up_losing_team:
                    blowUpLosingTeam = !blowUpLosingTeam;
                    result = blowUpLosingTeam;
                    break;
                case rwGlobalSettings.fullscreen:
                    fullscreen = !fullscreen;
                    result = fullscreen;
                    // Applied at once so the window matches the new flag before Save.
                    ApplyScreen();
                    break;
                case rwGlobalSettings.rumble_enabled:
                    rumbleEnabled = !rumbleEnabled;
                    result = rumbleEnabled;
                    break;
                // Restores only the global values, not the mode's match settings, and applies the
                // screen; the Save after the switch then overwrites the file with the defaults.
                case rwGlobalSettings.reset_settings:
                    SetDefaults();
                    ApplyScreen();
                    result = true;
                    break;
                // The mode flips its own flag; the returned bool is passed on as 1 or 0 so that
                // SaveModeSetting stores it as a bool.
                case rwGlobalSettings.mods_enabled:
                    rwGameMode gameMode = GetGameMode();
                    if (gameMode != null)
                    {
                        result = gameMode.ToggleSetting(setting);
                        SaveModeSetting(gameMode, setting, result ? 1.0f : 0.0f);
                    }
                    return result;
                // Stepped settings and the match settings other than mods_enabled cannot be
                // toggled: they return false and nothing is saved.
                default:
                    return false;
            }

            Save();
            return result;
        }

        public string GetDisplayText(rwGlobalSettings setting)
        {
            switch (setting)
            {
                case rwGlobalSettings.enable_audio:
                    return OnOff(enableAudio);
                case rwGlobalSettings.enable_music:
                    return OnOff(enableMusic);
                case rwGlobalSettings.use_capture_cameras:
                    return OnOff(useCaptureCameras);
                case rwGlobalSettings.blow_up_losing_team:
                    return OnOff(blowUpLosingTeam);
                case rwGlobalSettings.fullscreen:
                    return OnOff(fullscreen);
                case rwGlobalSettings.rumble_enabled:
                    return OnOff(rumbleEnabled);
                case rwGlobalSettings.audio_volume:
                    // A volume of 0.8 is shown as "80%"; RoundToInt hides float drift, so
                    // 0.7000001 still shows "70%".
                    return string.Format("{0}%", Mathf.RoundToInt(audioVolume * 100.0f));
                case rwGlobalSettings.music_volume:
                    return string.Format("{0}%", Mathf.RoundToInt(musicVolume * 100.0f));
                case rwGlobalSettings.emote_mod_time:
                    // Two decimals, so the default 1.5 is shown as "1.50".
                    return string.Format("{0:0.00}", emoteDurationMod);
                case rwGlobalSettings.screen_resolution:
                    return string.Format("{0} x {1}", screenWidth, screenHeight);
                case rwGlobalSettings.none:
                case rwGlobalSettings.show_controls:
                case rwGlobalSettings.reset_settings:
                    // Entries with no value show no text.
                    return string.Empty;
            }

            // Whatever the switch did not handle (the match settings) is shown by the game mode;
            // without one the text is empty.
            rwGameMode gameMode = GetGameMode();
            if (gameMode != null)
            {
                return gameMode.GetDisplayText(setting);
            }

            return string.Empty;
        }

        private static string OnOff(bool value)
        {
            return value ? "ON" : "OFF";
        }
        #endregion

        #region game mode settings
        private rwGameMode GetGameMode()
        {
            // Without the persistent game manager there is no mode, so callers skip the match
            // settings.
            if (rwPersistantGameManager.Instance == null)
            {
                return null;
            }

            return rwPersistantGameManager.Instance.GetGameMode();
        }

        // writes the value where the mode's LoadSettingsFromConfig reads it
        private void SaveModeSetting(rwGameMode gameMode, rwGlobalSettings setting, float value)
        {
            // One file per mode name: a mode named "Classic" writes to "modes/Classic". The file
            // is read, one key is set and the file is saved on each call.
            string modePath = string.Format("modes/{0}", gameMode.modeName);
            rwJSONObj modeConfig = rwJSONUtils.GetJSON(modePath, true);
            if (modeConfig == null)
            {
                modeConfig = rwJSONUtils.CreateJSONAt(modePath, true);
            }

            if (setting == rwGlobalSettings.mods_enabled)
            {
                // The 1 or 0 from ToggleSetting is turned back into true or false here; every
                // other value is stored as a float under the setting's name.
                modeConfig.SetAsBool(setting.ToString(), value != 0.0f);
            }
            else
            {
                modeConfig.SetAsFloat(setting.ToString(), value);
            }

            rwJSONUtils.SaveJSON(modeConfig);
        }
        #endregion
    }
}
