/*
 * Local save data: one JSON file per save (a player profile's stats, the global stats) under
 * <persistentDataPath>/<SaveFolder>/<name>.json, so a restart reads back what was written.
 * Loaded files stay cached by name. Requests made through GetSaveFileAsync are answered in an
 * Update of a later frame, never during the call, so callers may set their own state after
 * asking and components started in the same frame are ready for the answer. A save
 * that does not exist yet is created empty and handed back as a success.
 * Platform versions (pcSteamSaveDataManager) override the virtual members to use their own store.
 */
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

public class rwSaveDataManager : MonoBehaviour
{
    public delegate void OnSaveFileLoaded(bool succeeded, rwJSONObj file);

    // the save that holds play time, version and play counts (rwGlobalSaveData keys)
    public const string GlobalStatsFileName = "global_stats";

    protected Dictionary<string, rwJSONObj> saveFiles = new Dictionary<string, rwJSONObj>();

    private class PendingLoad
    {
        public string fileName;
        public OnSaveFileLoaded callback;
        public int requestFrame;
    }

    private List<PendingLoad> pendingLoads = new List<PendingLoad>();

    void Update()
    {
        if (pendingLoads.Count == 0)
        {
            return;
        }

        // requests from this frame wait for the next one, and so do those the callbacks make
        List<PendingLoad> toComplete = new List<PendingLoad>();
        for (int i = pendingLoads.Count - 1; i >= 0; --i)
        {
            if (pendingLoads[i].requestFrame < Time.frameCount)
            {
                toComplete.Insert(0, pendingLoads[i]);
                pendingLoads.RemoveAt(i);
            }
        }

        for (int i = 0; i < toComplete.Count; ++i)
        {
            rwJSONObj file = LoadSaveFile(toComplete[i].fileName);
            if (toComplete[i].callback != null)
            {
                toComplete[i].callback(file != null, file);
            }
        }
    }

    public virtual void Init()
    {
        Directory.CreateDirectory(GetSaveDirectory());
    }

    public virtual string SaveFolder
    {
        get
        {
            return "Saves";
        }
    }

    public virtual void GetSaveFileAsync(string saveFileName, OnSaveFileLoaded callback)
    {
        PendingLoad load = new PendingLoad();
        load.fileName = saveFileName;
        load.callback = callback;
        load.requestFrame = Time.frameCount;
        pendingLoads.Add(load);
    }

    public virtual void PreLoadAllSaveFiles()
    {
        string directory = GetSaveDirectory();
        if (!Directory.Exists(directory))
        {
            return;
        }

        string[] files = Directory.GetFiles(directory, "*.json");
        for (int i = 0; i < files.Length; ++i)
        {
            LoadSaveFile(Path.GetFileNameWithoutExtension(files[i]));
        }

        Debug.LogFormat("Save Data: {0} file(s) loaded from {1}", saveFiles.Count, directory);
    }

    /// <summary>
    /// Writes the file if it has changes; returns whether it was written.
    /// </summary>
    public virtual bool SaveFile(rwJSONObj jsonFile)
    {
        if (jsonFile == null || !jsonFile.HasUnsavedChanges())
        {
            return false;
        }

        return rwJSONUtils.SaveJSON(jsonFile);
    }

    public virtual void DeleteAll()
    {
        string directory = GetSaveDirectory();
        if (Directory.Exists(directory))
        {
            string[] files = Directory.GetFiles(directory, "*.json");
            for (int i = 0; i < files.Length; ++i)
            {
                File.Delete(files[i]);
                Debug.LogFormat("Save Data: Deleted {0}", files[i]);
            }
        }

        saveFiles.Clear();
    }

    public virtual bool DeleteFile(rwJSONObj jsonFile)
    {
        saveFiles.Remove(jsonFile.GetFileName());

        if (!File.Exists(jsonFile.Path))
        {
            Debug.LogErrorFormat("failed to delete '{0}' - does not exist", jsonFile.Path);
            return false;
        }

        File.Delete(jsonFile.Path);
        return true;
    }

    public virtual void ClearAllAsyncRequests()
    {
        pendingLoads.Clear();
    }

    /// <summary>
    /// Writes every loaded save that has changes.
    /// </summary>
    public void SaveAll()
    {
        foreach (KeyValuePair<string, rwJSONObj> kvp in saveFiles)
        {
            SaveFile(kvp.Value);
        }
    }

    public void GetGlobalStats(OnSaveFileLoaded callback)
    {
        GetSaveFileAsync(GlobalStatsFileName, callback);
    }

    protected string GetSavePath(string saveFileName)
    {
        return string.Format("{0}/{1}.json", GetSaveDirectory(), saveFileName);
    }

    protected rwJSONObj CreateSaveFile(string path)
    {
        rwJSONObj saveFile = rwJSONUtils.CreateJSONAt(path, true);
        saveFiles[saveFile.GetFileName()] = saveFile;
        return saveFile;
    }

    private string GetSaveDirectory()
    {
        return string.Format("{0}/{1}", Application.persistentDataPath, SaveFolder);
    }

    // cached, read from disk, or created new; null when the file on disk is unreadable
    private rwJSONObj LoadSaveFile(string saveFileName)
    {
        rwJSONObj saveFile;
        if (saveFiles.TryGetValue(saveFileName, out saveFile))
        {
            return saveFile;
        }

        string path = GetSavePath(saveFileName);
        if (!File.Exists(path))
        {
            return CreateSaveFile(path);
        }

        JSONNode node = JSON.Parse(File.ReadAllText(path));
        if (node == null)
        {
            Debug.LogErrorFormat("Save Data: '{0}' could not be read", path);
            return null;
        }

        saveFile = new rwJSONObj(node, path, true);
        saveFile.MarkAsSaved();
        saveFiles.Add(saveFileName, saveFile);
        return saveFile;
    }
}
