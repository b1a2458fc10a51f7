/*
 * Each frame, this switches the game into attract mode once the input controller reports that the
 * idle timer has cleared, or when F12 is pressed. It then leaves attract mode when input arrives.
 * Entering clears the persistent players and AI, sets the attract game mode, adds four AI across
 * two teams and launches the match. The early return stops the same F12 press from ending the demo
 * in that frame.
 */
using UnityEngine;

public class rwAttractManager : MonoBehaviour {

    public GameObject attractGameMode;
    public float attractTimer = 60.0f;
    public float recentInputTimer = 1.0f;
    public int aiCount = 4;

    // Update is called once per frame
    void Update ()
    {
        if (rwPersistanceManager.Instance.GetInputController().HasClearedAttractTimer(attractTimer) || Input.GetKeyDown(KeyCode.F12))
        {
            if (!rwGlobal.IsInAttractMode())
            {
                if (!attractGameMode)
                {
                    Debug.LogError("Err: attract Game Mode was not set!");
                }
                // Logistics for setting up AI
                rwPersistanceManager.Instance.GetPlayerManager().ClearPersistantAIList();
                rwPersistanceManager.Instance.GetPlayerManager().ClearPersistantPlayerList();
                rwPersistanceManager.Instance.GetGameManager().SetGameMode(attractGameMode);

                // Team ids alternate 0, 1, 0, 1 by index parity, which gives two AI per team.
                for (int i = 0; i < aiCount; ++i)
                {
                    Debug.LogFormat("Creating AI player {0}", i);
                    rwPlayerPersistance pers = rwPersistanceManager.Instance.GetPlayerManager().AddNewAI();
                    if (pers)
                    {
                        pers.SetTeamId(i % 2 == 0 ? 0 : 1);
                        pers.SetIsInGame(true);
                    }
                }

                rwGlobal.EnterAttractMode();

                rwPersistantGameManager.Instance.LaunchReadyGame();
                return;
            }   
        }

        if (rwGlobal.IsInAttractMode())
        {
            // Input within the last recentInputTimer seconds, or F12, ends the demo through
            // rwGlobal.ExitAttractMode.
            if (rwPersistanceManager.Instance.GetInputController().HasActivatedInputRecently(recentInputTimer) || Input.GetKeyDown(KeyCode.F12))
            {
                Debug.LogFormat("Exting attract mode due to F12 or input");
                rwGlobal.ExitAttractMode();
            }
        }
	}
}
