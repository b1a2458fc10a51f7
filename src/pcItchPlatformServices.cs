/*
 * Platform layer that adds its own save data manager component when Init runs, preloads save files
 * on start, and runs the global save checks at start and at quit.
 */
using UnityEngine;

public class pcItchPlatformServices : pcPlatformServices
{
    private rwSaveDataManager saveDataManager;

    override protected void OnStart()
    {
        saveDataManager.PreLoadAllSaveFiles();
    }

    override protected void CreateSDM()
    {
        saveDataManager = this.gameObject.AddComponent<rwSaveDataManager>();
        saveDataManager.Init();
    }

    override public rwSaveDataManager SDM()
    {
        return saveDataManager;
    }

    override public void PerformOneTimeStartup()
    {
        rwGlobalSaveData.OnStartCheck();
    }

    override public void PerformOneTimeEnd()
    {
        rwGlobalSaveData.OnEndCheck();
    }

}
