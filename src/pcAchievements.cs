/*
 * The achievements the game can unlock. Each name is also the id the platform service is given
 * (UnlockAchievement sends ToString()) and the key of its threshold in the AchConfig data.
 */
public enum pcAchievements
{
    ACH_NICE,
    ACH_POBODYS_NERFECT,
    ACH_USE_IT_OR_LOSE_IT,
    ACH_RULES_LAWYER,
    ACH_THEY_ARE_RISEN_INDEED,
    ACH_CATCH_UP,
    ACH_SCUSE_ME,
    ACH_DASH_N_SMASH,
    ACH_SPLODER,
    ACH_NONREFUNDABLE,
    ACH_POGO_STICK,
    ACH_DA_WUN_PAHCENT,
    ACH_PACIFIST,
    ACH_BOTS_BEST_FRIEND,
    ACH_MURDERBOT,
    ACH_PARTICIPATION_TROPHY,
    ACH_U_UP,
    ACH_GOLDEN_PARACHUTE,
    ACH_FENCED_IN,
    ACH_TOGETHER_FOREVER,
    ACH_THERE_WAS_AN_ATTEMPT,
    ACH_HOLUP,
    ACH_KING_OF_THE_BOTS,
    ACH_DOUBLE_KILL,
    ACH_HOMEWORK,
    ACH_FUN_FOR_ONE,
    ACH_STR8_UP_SAVAGE,
}
