/*
 * Loads the scene named by the current field profile on top of the scenes already open, then
 * subscribes to the scene loaded and active scene changed events, whose handlers do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class rwFieldBackdropManager : MonoBehaviour {

    private rwFeildProfile startingProfile;
    
    // Use this for initialization
    void Start () {
        startingProfile = rwPersistantGameManager.Instance.GetCurrentField();

        SceneManager.LoadScene(startingProfile.scene_name, LoadSceneMode.Additive);
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.activeSceneChanged += OnSceneChanged;
    }

    public void OnSceneChanged(Scene oldScene, Scene newScene)
    {
    }

    public void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {

    }
}
