using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public struct rwScoreHistoryEntry
{
  public int playerId;
  public int scoringTeamID;
  public int scoreDelta;
  public int roundScored;
  public rwScoreType scoreType;
  public bool scoredOnSelf;
}

public enum rwScoreType
{
  UNDEFINED,
  BALL_SCORE,
  DOGBALL_SCORE,
  KOTH_WAVE,
  TROPHY_HOLD,
  DODGEBALL_KILL,
}

public enum rwCueName
{
  // Null cue to mean no cue
  CUE_NONE = 0,

  ITEM_DISAPPEAR,
  ITEM_THROWN,

  BOT_DASH,
  BOT_JUMP,
  BOT_COLLIDE_SAW,
  BOT_PLAY_CARD,

  // voice cues
  SPEAK_EMPORERBALL,
  SPEAK_NEGABALL,
  SPEAK_REF,

  USE_JETPACK,
  USE_BLUNDERBUSS,
  USE_BOOMSTICK,
  COLLECT_CARD,
  COLLIDE_BALL_GENERIC,
  COLLIDE_BAT_AND_BALL,
  COLLIDE_BAT_AND_PLAYER,
  COLLIDE_BUMPER,
  COLLIDE_PLAYER_AND_PLAYER,
  COLLIDE_COWCATCHER,
  SPAWN_SFX,
  SIZE_SHRINK,
  SIZE_GROW,
  DODGEBALL_CAUGHT,

  MENU_NAVIGATE,
  MENU_DENIED,
  MENU_BACKOUT,
  EXPLOSION,
  PAUSE,
  COUNTDOWN,
  MENU_ACCEPT,

  BOT_SPEAK,

  DODGEBALL_PICKUP,

  CUE_MAX,
}

public enum rwDamageType
{
  GENERIC,
  LASER_FENCE, // The laser fences around an arena
}

public struct rwError
{
  public string errorTitle;
  public string errorMsg;
}

// --------------------- Events -----------------------
public enum rwEventType
{
  NONE,
  SCORE,
  JUMP,
  DASH,
  KICK_BALL,
  WIN,
  LOSE,
  PLAYER_COLLISION,
  PICKUP_CARD,
  USE_CARD,

  SCORE_KEEP_FORCE_SPAWN,

  // dodgeball
  DOGEBALL_CATCH,

  BALL_HEADER,
  ASSIST,
  TRAITOR_SCORE,
  TIE,
  METERS_TRAVELED,
  ENEMY_BLOWNUP,
  DEATH,
  BUMPER_COLLIDED,
  SAW_COLLIDED,
  PORTAL_USED,

  //Arsenal stats
  HIT_OTHER_WITH_BAT,
  HIT_FRIEND_WITH_DASH,
  HIT_OTHER_WITH_DASH,
  HIT_BY_BAT,
  SHOT_BULLET,
  SHOT_OTHER_PLAYER,
  IVE_BEEN_SHOT,
  STUNNED,
  DAMAGE_TAKEN,
  DAMAGE_DEALT,

  TROPHY_PICK_UP,
  TROPHY_DROPPED,
  KOTH_WAVE_BEATEN,
  RESPAWNED,
  TROPHY_TROUBLES_SCORE,
  DODGEBALL_KILL,
  ZOMBOT_KILLED,
  BOT_KO,
  SCORE_OVERRIDE,
  MAX,
}

// Define new enums to handle the game camera's state and the game's state
// in case we define new game flow behaviours.
public enum rwGameCameraState
{
  IN_GAME,
  PAUSING,
  PAUSED,
  UNPAUSING
};

/*
 *	An enum to represent various states the GameState can be in.
 *	Inactive means the match has either not begun, or it is over.
 *	Beginning means we are currently starting a match.
 *	Active means we are currently playing a match.
 *	Ending means we are currently ending a match.
 */

public enum rwGameStateStatus
{
  Inactive,
  Beginning,
  Active,
  Ending
}

/// <summary>
/// GlobalSettings is used to determine what settings the player can configure
/// There are 3 general types of settings: *Bool, *Setting (which houses various int values) and *Float,
/// All of these should be serialized in the rwPlayerSettingsComponent.cs
/// </summary>
public enum rwGlobalSettings
{
  none,
  enable_audio,
  enable_music,
  use_capture_cameras,

  blow_up_losing_team,

  //prefs options
  audio_volume,
  music_volume,
  emote_mod_time,
  fullscreen,

  screen_resolution,

  //gameplay settings
  match_time,
  mods_enabled,
  mod_spawn_time,
  player_speed_mod,
  jump_mod,
  gravity_mod,
  spawn_delay,
  ball_weight_mod,

  rumble_enabled,
  show_controls,
  reset_settings
}

//Defines the available in-game/music contexts, which control the type of music that
//current plays (won't swap if already in that music context)
public enum rwMusicContext
{
  NONE = 0,
  MAIN_MENU,
  MENUS,
  VICTORY_VENUE,
  POLT_PITCH,
  BOT_BATTLE,
  FIRE_N_ICE,
  IN_GAME
}

//A list of the scenes that can currently be loaded and determined by current game state
//mostly used as barrier to avoid accidentally injecting the same scene additively
//does not represent build settings
public enum rwLoadScene
{
  MENU = 0,
  CONTROLS = 1,
  MODE_SELECT = 2,
  GAME = 3
}

// This Enum is used in order to prioritize which text should show last in the score popup VFX.
public enum rwScoreTextAnchor
{
  LEFT,
  RIGHT,
  MID
};

/*
 * For the sake of automatic serialization/de-serialization of
 * rwSettingsCollections (whic are structs)
 * Can't use UnityEngine.Object subclasses for polymorphic serialization
 * so we must instead use an enumerated type field to identify which type of settings class
 */
public enum rwSettingsType
{
  FLOAT,
  BOOL,
  RESOLUTION,
  INT
}

// The game supports different platforms to be flexible with gameplay,
// particularly regarding store paths (laungh/store/settings/etc.)
// Something like this should be used when storing different link URLs that
// point to game storefronts.
public enum rwPlatform
{
  ITCH,
  STEAM
}

public enum rwPickerType
{
  TEAM,
  MODEL,
  ACCEPT,
  GENERIC,
  PROFILE,
  MAX
}

public enum rwPoolType
{
  VFX,
  PLAYERS,
  MANAGERS,
  CARDS,
  BALLS,
  ITEMS,
  PROJECTILE,
  SPANW_SYS,
  UI,
  MANAGERS_UI
}

public enum rwSplashScreenFadeState
{
  FADE_OUT,
  HOLD,
  FADE_IN
}

public enum rwPromptState
{
  WAITING,
  PROMPTING
}
