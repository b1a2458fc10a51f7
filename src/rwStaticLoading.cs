/*
 * Loads and hands out what the game looks up by name or id, and tracks what it spawns.
 * Pools: every object made through InstantiateInPool is remembered in the pool of its
 * rwPoolType, so a pool (or all of them, on scene unload) can be destroyed at once.
 * Profiles: field, team, goal, mode and player profiles are read once from the JSON TextAssets
 * Resources/Defaults/feilds, teams, goals, modes and players, each {"<those>":[profile, ...]}.
 * Registries: item and model prefabs are the lists on this component (the manager prefab or the
 * host fills them), with Resources "Items/<name>" and "Models" as fallbacks. Sprites, materials
 * and music are found in their lists by name, else a blank one of that name is made and kept.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Nearly every public member is static and reaches this component's lists through Instance. With
/// no loader in the scene, spawned objects go into pools that are not kept, item and model lookups
/// use Resources alone, and placeholder art is made anew on each call instead of being kept. The
/// profile caches are static too, so they outlive a loader until the next one's Awake clears them.
/// </summary>
public class rwStaticLoading : MonoBehaviour
{
    /// <summary>
    /// The objects spawned into one rwPoolType.
    /// </summary>
    public class rwPool
    {
        /// <summary>
        /// Objects are kept in the order they were added. The list can still hold objects Unity has
        /// already destroyed, which compare equal to null, until the next Add prunes them or
        /// ClearPool empties the list.
        /// </summary>
        private List<GameObject> pooledObjects = new List<GameObject>();

        public void Add(GameObject obj)
        {
            // objects destroyed elsewhere are dropped
            pooledObjects.RemoveAll(pooled => pooled == null);
            pooledObjects.Add(obj);
        }

        public void ClearPool()
        {
            // Destroy and DestroySelf may not remove an object at once, because Unity's Destroy
            // waits until the end of the frame; so the null check below only skips objects that
            // were already gone before this call.
            for (int i = 0; i < pooledObjects.Count; ++i)
            {
                if (pooledObjects[i] != null)
                {
                    // an rwBase goes through its own destroy path (a ball leaves the score keeper)
                    rwBase baseObj = pooledObjects[i].GetComponent<rwBase>();
                    // GetComponent looks only at the root object, so an object whose rwBase sits
                    // on a child is destroyed directly.
                    if (baseObj)
                    {
                        baseObj.DestroySelf();
                    }
                    else
                    {
                        Destroy(pooledObjects[i]);
                    }
                }
            }
            // The list is emptied even though the destruction finishes later, so the pool no
            // longer refers to these objects and a later ClearPool will not touch them again.
            pooledObjects.Clear();
        }
    }

    public List<GameObject> itemPrefabs = new List<GameObject>();
    public List<GameObject> modelPrefabs = new List<GameObject>();
    public List<Sprite> sprites = new List<Sprite>();
    public List<Material> materials = new List<Material>();
    public List<AudioClip> music = new List<AudioClip>();

    /// <summary>
    /// One pool per rwPoolType, made on first use by GetPool. ClearPools empties pools but never
    /// removes them, so later spawns reuse the same pool objects.
    /// </summary>
    private Dictionary<rwPoolType, rwPool> pools = new Dictionary<rwPoolType, rwPool>();

    /// <summary>
    /// Keyed by the requested name, so a missing asset is created once per loader and that same
    /// object is returned on every later request.
    /// </summary>
    private Dictionary<string, Sprite> placeholderSprites = new Dictionary<string, Sprite>();
    private Dictionary<string, Material> placeholderMaterials = new Dictionary<string, Material>();
    private Dictionary<string, AudioClip> placeholderMusic = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Awake sets this, so the last loader to wake becomes Instance.
    /// </summary>
    private static rwStaticLoading instance = null;

    /// <summary>
    /// null means not loaded yet; the profile properties fill these on first access, and every
    /// loader shares them.
    /// </summary>
    private static List<rwFeildProfile> feildProfiles = null;
    private static List<rwTeamProfile> teamProfiles = null;
    private static List<rwGoalProfile> goalProfiles = null;
    private static List<rwModeProfile> modeProfiles = null;
    private static List<rwPlayerProfile> playerProfiles = null;

    public static rwStaticLoading Instance
    {
        get
        {
            if (!instance)
            {
                // Unity's overloaded null check makes a destroyed loader count as missing, so a
                // replacement in the scene is found again. FindObjectOfType returns null when no
                // active loader exists.
                instance = FindObjectOfType<rwStaticLoading>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        // A loader that wakes later takes over Instance; the pools held by the earlier one are no
        // longer reached by GetPool or ClearPools.
        instance = this;

        // a new loader reads the profiles afresh, so player stats start from their saves
        feildProfiles = null;
        teamProfiles = null;
        goalProfiles = null;
        modeProfiles = null;
        playerProfiles = null;
    }

    #region pools

    public static rwPool GetPool(rwPoolType poolType)
    {
        rwStaticLoading loader = Instance;
        if (loader == null)
        {
            // This pool is handed back but not stored, so objects added to it are never destroyed
            // by ClearPools.
            return new rwPool();
        }

        rwPool pool;
        // The first spawn into a pool type creates and stores its pool; every later call returns
        // that same pool.
        if (!loader.pools.TryGetValue(poolType, out pool))
        {
            pool = new rwPool();
            loader.pools.Add(poolType, pool);
        }
        return pool;
    }

    public void ClearPools()
    {
        foreach (KeyValuePair<rwPoolType, rwPool> kvp in pools)
        {
            kvp.Value.ClearPool();
        }
    }

    public void ClearPoolsExcluding(rwPoolType[] excludedPools)
    {
        // The array is copied into a list only for Contains. Example: excluding ITEMS clears every
        // other pool that has been used, while ITEMS objects survive. A pool type never used has
        // no entry and is not visited at all.
        List<rwPoolType> excluded = new List<rwPoolType>(excludedPools);
        foreach (KeyValuePair<rwPoolType, rwPool> kvp in pools)
        {
            if (!excluded.Contains(kvp.Key))
            {
                kvp.Value.ClearPool();
            }
        }
    }

    private static GameObject AddToPool(rwPoolType poolType, GameObject obj)
    {
        // Every InstantiateInPool overload ends here, so the object is already tracked when the
        // caller gets it.
        GetPool(poolType).Add(obj);
        return obj;
    }

    public static GameObject InstantiateInPool(rwPoolType poolType, GameObject prefab)
    {
        return AddToPool(poolType, Instantiate(prefab));
    }

    public static GameObject InstantiateInPool(rwPoolType poolType, GameObject prefab, Vector3 position)
    {
        // The prefab's own rotation is kept rather than the identity.
        return AddToPool(poolType, Instantiate(prefab, position, prefab.transform.rotation));
    }

    public static GameObject InstantiateInPool(rwPoolType poolType, GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return AddToPool(poolType, Instantiate(prefab, position, rotation));
    }

    public static GameObject InstantiateInPool(rwPoolType poolType, GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        // A null parent goes to the unparented overload, so the object lands at the scene root
        // with the given position and rotation.
        if (parent == null)
        {
            return InstantiateInPool(poolType, prefab, position, rotation);
        }
        return AddToPool(poolType, Instantiate(prefab, position, rotation, parent));
    }

    public static GameObject InstantiateInPool(rwPoolType poolType, GameObject prefab, Transform parent)
    {
        if (parent == null)
        {
            return InstantiateInPool(poolType, prefab);
        }
        // Unity's Instantiate(prefab, parent) places the object at the prefab's local position
        // under the parent, not at a world position.
        return AddToPool(poolType, Instantiate(prefab, parent));
    }

    #endregion

    #region profiles

    private static JSONArray LoadProfileArray(string resourceName, string arrayName)
    {
        // The name is a path relative to a Resources folder, without extension; Resources.Load
        // gives null when nothing is there.
        TextAsset asset = Resources.Load<TextAsset>(resourceName);
        if (asset == null)
        {
            Debug.LogErrorFormat("rwStaticLoading - missing profile data Resources/{0}", resourceName);
            // An empty array lets the caller cache an empty list, so a missing file is reported
            // once per cache and lookups then take their fallbacks.
            return new JSONArray();
        }

        JSONNode node = JSON.Parse(asset.text);
        if (node == null)
        {
            Debug.LogErrorFormat("rwStaticLoading - Resources/{0} is not valid JSON", resourceName);
            return new JSONArray();
        }
        // Only the array under that key of the root object is read; profiles placed anywhere else
        // in the file are not loaded.
        return node[arrayName].AsArray;
    }

    private static List<rwFeildProfile> FeildProfiles
    {
        get
        {
            if (feildProfiles == null)
            {
                // The list is stored before it is filled, so an empty or failed load still counts
                // as loaded, and the file is not read again until the next Awake.
                feildProfiles = new List<rwFeildProfile>();
                JSONArray profileArray = LoadProfileArray("Defaults/feilds", "feilds");
                for (int i = 0; i < profileArray.Count; ++i)
                {
                    // Profiles are added in file order, which decides lookups: when two share a
                    // name, the first one wins.
                    feildProfiles.Add(rwFeildProfile.GetProfileFromJson(profileArray[i]));
                }
            }
            return feildProfiles;
        }
    }

    private static List<rwTeamProfile> TeamProfiles
    {
        get
        {
            if (teamProfiles == null)
            {
                teamProfiles = new List<rwTeamProfile>();
                JSONArray profileArray = LoadProfileArray("Defaults/teams", "teams");
                for (int i = 0; i < profileArray.Count; ++i)
                {
                    teamProfiles.Add(rwTeamProfile.GetProfileFromJson(profileArray[i]));
                }
            }
            return teamProfiles;
        }
    }

    private static List<rwGoalProfile> GoalProfiles
    {
        get
        {
            if (goalProfiles == null)
            {
                goalProfiles = new List<rwGoalProfile>();
                JSONArray profileArray = LoadProfileArray("Defaults/goals", "goals");
                for (int i = 0; i < profileArray.Count; ++i)
                {
                    goalProfiles.Add(rwGoalProfile.GetProfileFromJson(profileArray[i]));
                }
            }
            return goalProfiles;
        }
    }

    private static List<rwModeProfile> ModeProfiles
    {
        get
        {
            if (modeProfiles == null)
            {
                modeProfiles = new List<rwModeProfile>();
                JSONArray profileArray = LoadProfileArray("Defaults/modes", "modes");
                for (int i = 0; i < profileArray.Count; ++i)
                {
                    modeProfiles.Add(rwModeProfile.GetProfileFromJson(profileArray[i]));
                }
            }
            return modeProfiles;
        }
    }

    private static List<rwPlayerProfile> PlayerProfiles
    {
        get
        {
            if (playerProfiles == null)
            {
                playerProfiles = new List<rwPlayerProfile>();
                JSONArray profileArray = LoadProfileArray("Defaults/players", "players");
                for (int i = 0; i < profileArray.Count; ++i)
                {
                    playerProfiles.Add(rwPlayerProfile.GetProfileFromJson(profileArray[i]));
                }
            }
            return playerProfiles;
        }
    }

    public static List<rwFeildProfile> GetAllFeildProfiles()
    {
        return new List<rwFeildProfile>(FeildProfiles);
    }

    /// <summary>
    /// The profile with that feild_name; an unknown name gives an empty profile (empty
    /// feild_name), which the game manager treats as no field.
    /// </summary>
    public static rwFeildProfile GetFeildProfile(string feildName)
    {
        List<rwFeildProfile> profiles = FeildProfiles;
        for (int i = 0; i < profiles.Count; ++i)
        {
            // This is an exact, case-sensitive string match.
            if (profiles[i].feild_name == feildName)
            {
                return profiles[i];
            }
        }

        Debug.LogErrorFormat("rwStaticLoading - no field profile named '{0}'", feildName);
        // A new empty profile is built on each miss. Its lists are allocated, so reading
        // team_slots.Count or iterating musicNames gives zero entries.
        rwFeildProfile empty = new rwFeildProfile();
        empty.feild_name = string.Empty;
        empty.scene_name = string.Empty;
        empty.colorScheme = new rwColorScheme();
        empty.musicNames = new List<string>();
        empty.team_slots = new List<rwTeamSlot>();
        return empty;
    }

    public static bool HasTeamSlot(string feildName, int teamIndex)
    {
        rwFeildProfile profile = GetFeildProfile(feildName);
        // An unknown field name logs an error and gives the empty profile, so this returns false.
        // Example: a field with two slots gives true for indices 0 and 1 only.
        return teamIndex >= 0 && teamIndex < profile.team_slots.Count;
    }

    public static Vector3 GetTeamGoalLocation(string feildName, int teamIndex)
    {
        // There is no range check here. An index outside team_slots makes the List indexer throw
        // ArgumentOutOfRangeException, and so does any index for an unknown field, so callers
        // check HasTeamSlot first.
        return GetFeildProfile(feildName).team_slots[teamIndex].goalLocation;
    }

    /// <summary>
    /// The team profile with that id; an unknown id gives a default profile named after it.
    /// </summary>
    public static rwTeamProfile GetTeamProfile(int teamId)
    {
        List<rwTeamProfile> profiles = TeamProfiles;
        for (int i = 0; i < profiles.Count; ++i)
        {
            if (profiles[i].teamId == teamId)
            {
                return profiles[i];
            }
        }

        Debug.LogErrorFormat("rwStaticLoading - no team profile with id {0}", teamId);
        // Misses are not cached; each one builds a fresh profile. Example: a missing id 3 gives a
        // profile named "Team 3" with teamId 3.
        rwTeamProfile profile = new rwTeamProfile(string.Format("Team {0}", teamId));
        profile.teamId = teamId;
        return profile;
    }

    public static rwTeamProfile GetTeamProfileByName(string teamName)
    {
        List<rwTeamProfile> profiles = TeamProfiles;
        for (int i = 0; i < profiles.Count; ++i)
        {
            if (profiles[i].teamName == teamName)
            {
                return profiles[i];
            }
        }

        Debug.LogErrorFormat("rwStaticLoading - no team profile named '{0}'", teamName);
        // Only the name is passed here; everything else comes from the constructor, and teamId is
        // not set.
        return new rwTeamProfile(teamName);
    }

    // a new list each call, as callers trim it
    public static List<rwTeamProfile> GetAllTeamProfiles()
    {
        return new List<rwTeamProfile>(TeamProfiles);
    }

    public static rwGoalProfile GetGoalProfile(string goalName)
    {
        List<rwGoalProfile> profiles = GoalProfiles;
        for (int i = 0; i < profiles.Count; ++i)
        {
            if (profiles[i].name == goalName)
            {
                return profiles[i];
            }
        }

        Debug.LogErrorFormat("rwStaticLoading - no goal profile named '{0}'", goalName);
        // rwGoalProfile is a struct, which is why it can be filled field by field without new; the
        // caller receives a copy.
        rwGoalProfile profile;
        profile.name = goalName;
        profile.goalMaterialIndex = 0;
        return profile;
    }

    public static rwModeProfile GetModeProfile(string modeName)
    {
        List<rwModeProfile> profiles = ModeProfiles;
        for (int i = 0; i < profiles.Count; ++i)
        {
            if (profiles[i].name == modeName)
            {
                return profiles[i];
            }
        }

        Debug.LogErrorFormat("rwStaticLoading - no mode profile named '{0}'", modeName);
        // All three lists are allocated empty, so the caller can iterate the rules and cards of an
        // unknown mode without a null check.
        rwModeProfile profile = new rwModeProfile();
        profile.name = modeName;
        profile.allowedRules = new List<string>();
        profile.defaultRules = new List<string>();
        profile.allowedCards = new List<string>();
        return profile;
    }

    public static List<rwPlayerProfile> GetAllPlayerProfiles()
    {
        return new List<rwPlayerProfile>(PlayerProfiles);
    }

    #endregion

    #region items

    /// <summary>
    /// The item prefab of that name, or null when there is none.
    /// </summary>
    public static GameObject GetItemPrefab(string itemName)
    {
        // Returning early keeps an empty name from turning into the Resources path "Items/".
        if (string.IsNullOrEmpty(itemName))
        {
            return null;
        }

        rwStaticLoading loader = Instance;
        if (loader != null)
        {
            for (int i = 0; i < loader.itemPrefabs.Count; ++i)
            {
                // Null entries in the list are skipped, and the first prefab whose name matches
                // wins over any later one.
                if (loader.itemPrefabs[i] != null && loader.itemPrefabs[i].name == itemName)
                {
                    return loader.itemPrefabs[i];
                }
            }
        }

        // Resources.Load gives null when nothing is there, and HasItem and SpawnItem rely on that
        // null.
        return Resources.Load<GameObject>("Items/" + itemName);
    }

    public static bool HasItem(string itemName)
    {
        return GetItemPrefab(itemName) != null;
    }

    public static GameObject SpawnItem(string itemName, Vector3 position)
    {
        GameObject prefab = GetItemPrefab(itemName);
        if (prefab == null)
        {
            Debug.LogErrorFormat("rwStaticLoading - no item named '{0}'", itemName);
            return null;
        }
        // This goes through the position-only overload, so the item keeps the prefab's own
        // rotation.
        return InstantiateInPool(rwPoolType.ITEMS, prefab, position);
    }

    public static GameObject SpawnItem(string itemName, Vector3 position, Quaternion rotation)
    {
        GameObject prefab = GetItemPrefab(itemName);
        if (prefab == null)
        {
            Debug.LogErrorFormat("rwStaticLoading - no item named '{0}'", itemName);
            return null;
        }
        return InstantiateInPool(rwPoolType.ITEMS, prefab, position, rotation);
    }

    /// <summary>
    /// Spawns the container prefab (an rwSpawnEffectContainer) at the position and the item inside
    /// it, tossed along the rotation; returns the item.
    /// </summary>
    public static GameObject SpawnItemInContainer(string itemName, Vector3 position, Quaternion rotation, GameObject containerPrefab)
    {
        GameObject prefab = GetItemPrefab(itemName);
        if (prefab == null)
        {
            Debug.LogErrorFormat("rwStaticLoading - no item named '{0}'", itemName);
            return null;
        }

        // The container is spawned unrotated and only it is added to ITEMS here; the rotation goes
        // to Set instead. The container prefab must carry rwSpawnEffectContainer on its root, or
        // GetComponent returns null.
        GameObject containerObj = InstantiateInPool(rwPoolType.ITEMS, containerPrefab, position, Quaternion.identity);
        rwSpawnEffectContainer container = containerObj.GetComponent<rwSpawnEffectContainer>();
        container.Set(prefab, rotation);
        return container.GetSpawnedObject();
    }

    #endregion

    #region models

    private static List<GameObject> LoadedModels
    {
        get
        {
            rwStaticLoading loader = Instance;
            if (loader != null && loader.modelPrefabs.Count > 0)
            {
                // The component's own list is returned, not a copy. When that list is empty, every
                // access reloads all of Resources/Models into a new list, so indices then follow
                // the order Resources.LoadAll gives.
                return loader.modelPrefabs;
            }
            return new List<GameObject>(Resources.LoadAll<GameObject>("Models"));
        }
    }

    public static GameObject GetLoadedModel(int modelIndex)
    {
        List<GameObject> models = LoadedModels;
        // Example: with three models, indices 0 to 2 are valid; 3 or -1 logs an error and gives
        // null.
        if (modelIndex < 0 || modelIndex >= models.Count)
        {
            Debug.LogErrorFormat("rwStaticLoading - no model at index {0} ({1} loaded)", modelIndex, models.Count);
            return null;
        }
        return models[modelIndex];
    }

    public static int GetNumModels()
    {
        return LoadedModels.Count;
    }

    public static List<string> GetLoadedModelNames()
    {
        List<GameObject> models = LoadedModels;
        List<string> names = new List<string>();
        for (int i = 0; i < models.Count; ++i)
        {
            // Names are listed in the same order as the indices GetLoadedModel takes, so a list
            // position is also a model index.
            names.Add(models[i].name);
        }
        return names;
    }

    /// <summary>
    /// Index of the model of that name; an unknown name gives the first model.
    /// </summary>
    public static int GetLoadedModelIndex(string modelName)
    {
        List<GameObject> models = LoadedModels;
        for (int i = 0; i < models.Count; ++i)
        {
            if (models[i].name == modelName)
            {
                return i;
            }
        }

        Debug.LogErrorFormat("rwStaticLoading - no model named '{0}'", modelName);
        // Example: with models "A" and "B", the name "C" gives 0 and so "A". With no models at
        // all, 0 is still returned, and GetLoadedModel(0) then logs an error and gives null.
        return 0;
    }

    #endregion

    #region art and sound

    private static T FindByName<T>(List<T> list, string objName) where T : Object
    {
        for (int i = 0; i < list.Count; ++i)
        {
            // Unity's null check also skips assets that were destroyed, and the first name match
            // wins.
            if (list[i] != null && list[i].name == objName)
            {
                return list[i];
            }
        }
        return null;
    }

    public static Sprite GetLoadedSprite(string spriteName)
    {
        rwStaticLoading loader = Instance;
        Sprite sprite = null;
        if (loader != null)
        {
            sprite = FindByName(loader.sprites, spriteName);
            if (sprite == null)
            {
                // Lookup order is the inspector list, then placeholders made earlier, then a new
                // one.
                loader.placeholderSprites.TryGetValue(spriteName, out sprite);
            }
        }

        if (sprite == null)
        {
            // The 1×1 texture fills the whole rect with a centred pivot, and the sprite takes the
            // requested name.
            sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = spriteName;
            if (loader != null)
            {
                // The sprite is kept only when a loader exists; without one, each call makes a new
                // sprite and texture.
                loader.placeholderSprites[spriteName] = sprite;
            }
        }
        return sprite;
    }

    public static Material GetLoadedMaterial(string materialName)
    {
        rwStaticLoading loader = Instance;
        Material material = null;
        if (loader != null)
        {
            material = FindByName(loader.materials, materialName);
            if (material == null)
            {
                loader.placeholderMaterials.TryGetValue(materialName, out material);
            }
        }

        if (material == null)
        {
            // Shader.Find looks the shader up by its name. The material takes the requested name
            // and is kept the same way sprites are.
            material = new Material(Shader.Find("Standard"));
            material.name = materialName;
            if (loader != null)
            {
                loader.placeholderMaterials[materialName] = material;
            }
        }
        return material;
    }

    public static AudioClip GetLoadedMusic(string musicName)
    {
        rwStaticLoading loader = Instance;
        AudioClip clip = null;
        if (loader != null)
        {
            clip = FindByName(loader.music, musicName);
            if (clip == null)
            {
                loader.placeholderMusic.TryGetValue(musicName, out clip);
            }
        }

        if (clip == null)
        {
            // one second of silence
            clip = AudioClip.Create(musicName, 44100, 1, 44100, false);
            if (loader != null)
            {
                loader.placeholderMusic[musicName] = clip;
            }
        }
        return clip;
    }

    #endregion
}
