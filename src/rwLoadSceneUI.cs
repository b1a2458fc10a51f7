/*
 * Runs when this menu option is chosen: if a game mode is active, it stops the score keeper and,
 * for a quit option, unlocks an achievement; then it loads the configured scene through the
 * loading screen.
 */
using UnityEngine;

public class rwLoadSceneUI : rwUIElement
{
    public rwLoadScene sceneToLoad;
    public bool isQuitSelection;

    public override void Notify()
    {
        base.Notify();

        if (rwGameMode.Instance != null)
        {
            rwGameMode.Instance.ScoreKeeper.SetIsPlaying(false);
            if (isQuitSelection)
            {
                rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_THERE_WAS_AN_ATTEMPT);
            }
        }
        rwLoadingScreen.LoadScene(sceneToLoad);
    }
}
