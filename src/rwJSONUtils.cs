/*
 * Finds, creates and writes the game's JSON documents.
 * Internal documents ship with the game as TextAssets under Resources/<name>.
 * External documents are the player's own copies, <persistentDataPath>/<name>.json: reading one
 * prefers that file and falls back to the shipped Resources/<name> default, so a later save of
 * the default lands in the player's copy. A name that is already a full path is used as it is.
 */
using System.IO;
using SimpleJSON;
using UnityEngine;

public static class rwJSONUtils
{
    private const string Extension = ".json";

    /// <summary>
    /// Loads the document, or returns null when neither the file nor the shipped default exists.
    /// </summary>
    public static rwJSONObj GetJSON(string name, bool external)
    {
        string path = GetPath(name, external);

        if (external && File.Exists(path))
        {
            JSONNode fileNode = JSON.Parse(File.ReadAllText(path));
            if (fileNode == null)
            {
                Debug.LogErrorFormat("rwJSONUtils - '{0}' is not valid JSON", path);
                return null;
            }

            rwJSONObj fileObj = new rwJSONObj(fileNode, path, external);
            fileObj.MarkAsSaved();
            return fileObj;
        }

        TextAsset asset = Resources.Load<TextAsset>(name);
        if (asset == null)
        {
            return null;
        }

        JSONNode node = JSON.Parse(asset.text);
        if (node == null)
        {
            Debug.LogErrorFormat("rwJSONUtils - Resources/{0} is not valid JSON", name);
            return null;
        }

        rwJSONObj obj = new rwJSONObj(node, path, external);
        obj.MarkAsSaved();
        return obj;
    }

    /// <summary>
    /// Makes a new empty document that will be written to the given name or path; nothing is
    /// written until SaveJSON.
    /// </summary>
    public static rwJSONObj CreateJSONAt(string name, bool external)
    {
        return new rwJSONObj(new JSONClass(), GetPath(name, external), external);
    }

    /// <summary>
    /// Writes the document to its path, creating folders as needed. Returns false on failure.
    /// </summary>
    public static bool SaveJSON(rwJSONObj jsonObj)
    {
        if (jsonObj == null || jsonObj.GetRaw() == null)
        {
            return false;
        }

        try
        {
            string directory = Path.GetDirectoryName(jsonObj.Path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(jsonObj.Path, jsonObj.GetRaw().ToString());
        }
        catch (System.Exception e)
        {
            Debug.LogErrorFormat("rwJSONUtils - could not save '{0}': {1}", jsonObj.Path, e.Message);
            return false;
        }

        jsonObj.MarkAsSaved();
        return true;
    }

    private static string GetPath(string name, bool external)
    {
        if (Path.IsPathRooted(name))
        {
            return name;
        }

        if (external)
        {
            return string.Format("{0}/{1}{2}", Application.persistentDataPath, name, Extension);
        }

        return string.Format("{0}/Resources/{1}{2}", Application.dataPath, name, Extension);
    }
}
