// Shared set-up for the tests: a fresh engine world per test, with its own persistent-data folder,
// and the start as the host does it.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "robot-arena-tests", Guid.NewGuid().ToString("N"));

    protected World()
    {
        Engine.Reset();
        Rewired.ReInput.Reset();
        Steamworks.SteamAPI.Reset();
        Engine.PersistentDataPath = DataPath;
        Steamworks.SteamRemoteStorage.StorageFolder = Path.Combine(DataPath, "cloud");
    }

    // Boots as the start does: the manager prefab, keyboard player 0, the first scene.
    protected void Boot()
    {
        Host.Start(DataPath);
        Engine.Step();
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
