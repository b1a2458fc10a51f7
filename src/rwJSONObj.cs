/*
 * Wraps a SimpleJSON node together with a save path and an external flag, and offers typed
 * getters, Try-getters and setters keyed by top-level name. Getters fall back to a default when
 * the key is missing: 0, false, an empty string, or a new empty object or array. Try-getters
 * instead report whether the key existed. Setters add or replace the key and raise
 * hasUnsavedChanges, which only MarkAsSaved clears. The Replace methods swap the whole root but
 * leave the unsaved flag as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

public class rwJSONObj
{
    private JSONNode nodeData;
    private string savePath;
    private bool isExternal;
    private bool hasUnsavedChanges = true;

    public rwJSONObj(JSONNode node, string path, bool external)
    {
        nodeData = node;
        savePath = path;
        isExternal = external;
        // Because the flag starts true, a new object reports unsaved changes until MarkAsSaved is
        // called.
        hasUnsavedChanges = true;
    }

    public string Path { get { return savePath; } }

    /// <summary>
    /// Returns the raw JSONNode root.
    /// </summary>
    public JSONNode GetRaw()
    {
        return nodeData;
    }

    /// <summary>
    /// Replaces the data of this json object with the given data; keeps the old data and returns false when it is not valid.
    /// </summary>
    public bool ReplaceDataWithBase64(string base64Str)
    {
        JSONNode node = JSONNode.LoadFromBase64(base64Str);
        //wading into error territory - needed something that was predictable
        if(node == null)
        {
            Debug.LogErrorFormat("rwJSON - ERR: '{0}' WAS NOT VALID BASE64 JSON", base64Str);
            return false;
        }
        // The root is swapped only after parsing succeeds, so a bad string leaves the previous
        // data intact.
        nodeData = node;
        return true;
    }

    /// <summary>
    /// Replaces the data of this json object with the given data; keeps the old data and returns false when it is not valid.
    /// </summary>
    public bool ReplaceDataWithPlainText(string jsonStr)
    {
        JSONNode node = JSON.Parse(jsonStr);
        //wading into error territory - needed something that was predictable
        if (node == null)
        {
            Debug.LogErrorFormat("rwJSON - ERR: '{0}' WAS NOT VALID JSON", jsonStr);
            return false;
        }
        nodeData = node;
        return true;
    }

    /// <summary>
    /// Returns whether or not this json object was marked as external.
    /// </summary>
    public bool IsJSONExternal()
    {
        return isExternal;
    }

    /// <summary>
    /// Returns whether or not this file has made changes that are unsaved.
    /// </summary>
    public bool HasUnsavedChanges()
    {
        return hasUnsavedChanges;
    }

    public void MarkAsSaved()
    {
        hasUnsavedChanges = false;
    }

    public bool TryGetNode(string name, out JSONNode val)
    {
        val = null;
        bool returnValue = false;
        // A missing key compares equal to null here. A key present with any value, even one of
        // another type, counts as found.
        if (nodeData[name] != null)
        {
            val = nodeData[name];
            returnValue = true;
        }
        return returnValue;
    }

    public JSONNode GetAsNode(string name)
    {
        if (nodeData[name] == null)
        {
            // The returned object is detached from the root, so writes to it are not stored in
            // this object.
            return new JSONClass();
        }
        return nodeData[name];
    }

    public bool TryGetString(string name, out string val)
    {
        val = string.Empty;
        bool returnValue = false;
        if (nodeData[name] != null)
        {
            val = nodeData[name];
            returnValue = true;
        }
        return returnValue;
    }

    public string GetAsString(string name)
    {
        if (nodeData[name] == null)
        {
            return string.Empty;
        }
        return nodeData[name];
    }

    public bool TryGetInt(string name, out int val)
    {
        val = 0;
        bool returnValue = false;
        if (nodeData[name] != null)
        {
            // The value is converted through AsInt, so a present but non-numeric value yields 0
            // while the method still returns true.
            val = nodeData[name].AsInt;
            returnValue = true;
        }
        return returnValue;
    }

    public int GetAsInt(string name)
    {
        if (nodeData[name] == null)
        {
            return 0;
        }
        return nodeData[name].AsInt;
    }

    public bool TryGetFloat(string name, out float val)
    {
        val = 0;
        bool returnValue = false;
        if (nodeData[name] != null)
        {
            val = nodeData[name].AsFloat;
            returnValue = true;
        }
        return returnValue;
    }

    public float GetAsFloat(string name)
    {
        if (nodeData[name] == null)
        {
            return 0;
        }
        return nodeData[name].AsFloat;
    }


    public bool TryGetBool(string name, out bool val)
    {
        val = false;
        bool returnValue = false;
        if (nodeData[name] != null)
        {
            val = nodeData[name].AsBool;
            returnValue = true;
        }
        return returnValue;
    }

    public bool GetAsBool(string name)
    {
        if (nodeData[name] == null)
        {
            return false;
        }
        return nodeData[name].AsBool;
    }

    public bool TryGetArray(string name, out JSONArray val)
    {
        val = null;
        bool returnValue = false;
        if (nodeData[name] != null)
        {
            val = nodeData[name].AsArray;
            returnValue = true;
        }
        return returnValue;
    }

    public JSONArray GetAsArray(string name)
    {
        if (nodeData[name] == null)
        {
            // Like GetAsNode, a missing key gives a detached empty array.
            return new JSONArray();
        }
        return nodeData[name].AsArray;
    }

    public List<string> GetAsStringArray(string name)
    {
        List<string> returnValue = new List<string>();
        if (nodeData[name] != null)
        {
            JSONArray jsonArrayNode = nodeData[name].AsArray;
            for (int i = 0; i < jsonArrayNode.Count; i++)
            {
                // Each element converts implicitly to a string, giving one entry per item in array
                // order.
                returnValue.Add(jsonArrayNode[i]);
            }
        }
        return returnValue;
    }

    public string GetRandomStringFromArray(string name)
    {
        string returnValue = string.Empty;
        if (nodeData[name] != null)
        {
            JSONArray jsonArrayNode = nodeData[name].AsArray;
            // Range with int arguments excludes the max, so the index runs from 0 to Count - 1.
            int randomValue = UnityEngine.Random.Range(0, jsonArrayNode.Count);
            Debug.LogFormat("Out of {0} options picked {1}", jsonArrayNode.Count, randomValue);
            returnValue = jsonArrayNode[randomValue];
        }
        return returnValue;
    }

    public void SetAsArray(string name, List<string> values)
    {
        JSONArray array = new JSONArray();
        for (int i = 0; i < values.Count; i++)
        {
            // Each value is stored as a JSON string.
            array.Add(new JSONData(values[i]));
        }
        // Add replaces an existing key of the same name, so repeated sets overwrite the entry
        // instead of duplicating it.
        nodeData.Add(name, array);
        hasUnsavedChanges = true;
    }

    public void SetAsInt(string name, int amt)
    {
        nodeData.Add(name, new JSONData(amt));
        hasUnsavedChanges = true;
    }

    public void SetAsString(string name, string inValue)
    {
        nodeData.Add(name, new JSONData(inValue));
        hasUnsavedChanges = true;
    }

    public void SetAsFloat(string name, float val)
    {
        nodeData.Add(name, new JSONData(val));
        hasUnsavedChanges = true;
    }

    public void SetAsArray(string name, JSONArray array)
    {
        nodeData.Add(name, array);
        hasUnsavedChanges = true;
    }

    public void SetAsBool(string name, bool val)
    {
        nodeData.Add(name, new JSONData(val));
        hasUnsavedChanges = true;
    }

    public string GetFileName()
    {
        // Takes whichever slash, forward or back, comes last. Example: "Data/Saves/AchConfig.json"
        // gives index 10, then "/AchConfig.json", which is trimmed to "AchConfig.json".
        int lastIndexOfSlash = Mathf.Max(savePath.LastIndexOf('/'), savePath.LastIndexOf("\\"));
        string ext = savePath.Substring(lastIndexOfSlash, savePath.Length - lastIndexOfSlash);
        ext = ext.TrimStart(new char[] { '/', '\\' });
        // The name is cut at its first dot, so "save.v2.json" yields "save".
        int extensionIndex = ext.IndexOf('.');
        ext = ext.Substring(0, extensionIndex);
        return ext.TrimEnd(new char[] { '.' });
    }
}
