// Shared set-up for the tests: a fresh engine world per test, with its own persistent-data folder,
// and the start as the host does it.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "robot-arena-tests", Guid.NewGuid().ToString("N"));

    protected World()
    {
        Fresh();
    }

    // A fresh run on this test's saves: no objects, players or platform state, no build record read
    // yet and no load under way.
    void Fresh()
    {
        Engine.Reset();
        Rewired.ReInput.Reset();
        Steamworks.SteamAPI.Reset();
        Engine.PersistentDataPath = DataPath;
        Steamworks.SteamRemoteStorage.StorageFolder = Path.Combine(DataPath, "cloud");
        typeof(rwBuildNotification).GetField("buildInfoObj", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        rwLoadingScreen.IsLoading = false;
        rwLoadingScreen.nextScene = string.Empty;
        rwLoadingScreen.WipeLevelStack();
    }

    // Boots as the start does: the manager prefab, keyboard player 0, the first scene.
    protected void Boot()
    {
        Host.Start(DataPath);
        Engine.Step();
    }

    // Quits and starts again on the same saves.
    protected void Restart()
    {
        Application.Quit();
        Fresh();
        Boot();
        Engine.Step();
    }

    // what the game logs while the action runs
    protected static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    protected static T Manager<T>() where T : Component
    {
        return rwPersistanceManager.Instance.GetComponent<T>();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        Rewired.ReInput.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }
}
