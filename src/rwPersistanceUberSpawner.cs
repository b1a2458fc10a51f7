/*
 * Creates the persistent manager from the first prefab in the Resources folder
 * PersistenceManagers. Unity calls this automatically at startup, and any scene with a spawner
 * creates it again if no manager can be found.
 */
using UnityEngine;

public class rwPersistanceUberSpawner : MonoBehaviour
{

    [RuntimeInitializeOnLoadMethod]
    static void CreatePersistence(){
        Object[] objs = Resources.LoadAll( "PersistenceManagers" );
        Debug.LogFormat( "Received {0} poential persistence managers", objs.Length );
        // This assumes at least one asset is found and that the first one is a GameObject carrying
        // rwPersistanceManager.
        GameObject prefab = (GameObject)objs[0];
        Debug.LogFormat( "Using {0} as our Peristence Manager", prefab.name );
        GameObject pmGo = Instantiate( prefab );
        rwPersistanceManager manager = pmGo.GetComponent<rwPersistanceManager>();
        // Instantiate already ran Awake and Init, so this call only matters when Awake did not
        // initialise; otherwise its checks make it do nothing.
        manager.Init();
    }

    void Awake(){
        if ( rwPersistanceManager.Instance == null ){
            Debug.LogWarning( "Did not find persistence manager instance, trying to create again!" );
            CreatePersistence();
        }
    }
    

}
