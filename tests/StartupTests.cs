/*
 * Checks that one boot gives a single persistent manager with every service component, itch
 * platform services and achievements, and that a later spawner adds no second manager or
 * component.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartupTests : World
{
    [Fact]
    public void J1_BootAddsEveryServiceOnce()
    {
        // Boot starts the host and runs one engine step, so Instance is set before it is read.
        Boot();
        rwPersistanceManager manager = rwPersistanceManager.Instance;
        Assert.NotNull(manager);
        Assert.NotNull(manager.GetComponent<rwInputController>());
        Assert.NotNull(manager.GetComponent<rwStaticLoading>());
        Assert.NotNull(manager.GetComponent<rwPersistantPlayerManager>());
        Assert.NotNull(manager.GetComponent<rwPersistantGameManager>());
        Assert.NotNull(manager.GetComponent<rwAudioMaster>());
        Assert.NotNull(manager.GetComponent<rwMusicManager>());
        Assert.NotNull(manager.GetComponent<rwSettingsManager>());
        Assert.NotNull(manager.GetComponent<rwGlobalTimerCallbackManager>());
        Assert.IsType<pcItchPlatformServices>(rwPersistanceManager.PlatformServices);
        Assert.NotNull(rwPersistanceManager.Achievements);

        // A spawner in a later scene finds the instance and adds nothing.
        new GameObject("spawner").AddComponent<rwPersistanceUberSpawner>();
        // This step lets the new spawner run before anything is counted.
        Engine.Step();
        // Single fails on zero as well as on two or more.
        Assert.Single(Object.FindObjectsOfType<rwPersistanceManager>());
        Assert.Single(manager.GetComponents<rwInputController>());
    }
}
