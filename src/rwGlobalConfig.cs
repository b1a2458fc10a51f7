/*
 * Keeps rule settings in one lazily created shared store, grouped by value type and then by
 * setting name. LoadInConfigValues reads the bundled RuleConfig/Config JSON, maps each type key to
 * a supported type and parses every value through GetObject. SaveOutConfigValues walks the same
 * store and writes it back in the same layout through GetData. RegisterAndReceiveConfig keeps a
 * caller's default only when no value is already stored, so loading must happen before
 * registration for file values to win.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwGlobalConfig
{
	protected static rwGlobalConfig instance;
	public Dictionary<System.Type, Dictionary<string, object>> loadedConfigData = new Dictionary<System.Type, Dictionary<string, object>>();

	public List<System.Type> supportedTypes = new List<System.Type>();

	public static rwGlobalConfig Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new rwGlobalConfig();
			}
			return instance;
		}
	}

	private rwGlobalConfig()
	{
		supportedTypes.Add(typeof(int));
		supportedTypes.Add(typeof(float));
		supportedTypes.Add(typeof(Vector3));
		supportedTypes.Add(typeof(Vector2));
		supportedTypes.Add(typeof(bool));
		supportedTypes.Add(typeof(string));
	}

	/// <summary>
	/// Matches against Type.Name, so JSON keys must be runtime names such as Int32, Single or
	/// Boolean rather than C# aliases. It reads supportedTypes through the static instance, so
	/// Instance must have been touched first. An unknown name falls back to object, which GetObject
	/// rejects with a logged error and an empty string.
	/// </summary>
	private static System.Type GetTypeFromString(string typeName)
	{
		for (int i = 0; i < instance.supportedTypes.Count; i++)
		{
			if (typeName == instance.supportedTypes[i].Name)
			{
				return instance.supportedTypes[i];
			}
		}
		return typeof(object);
	}

	public void LoadInConfigValues()
	{
		// Data already present is emptied first, so the file's values replace it.
		if (loadedConfigData.Count != 0)
		{
			Debug.Log("Reloading global config values -- clearing old values");
			foreach (KeyValuePair<System.Type, Dictionary<string, object>> kvp in loadedConfigData)
			{
				kvp.Value.Clear();
			}
			loadedConfigData.Clear();
		}
		else
		{
			Debug.Log("Loading in global configuration values");
		}
		TextAsset configFile = Resources.Load("RuleConfig/Config") as TextAsset;
		SimpleJSON.JSONNode loadedNode = SimpleJSON.JSON.Parse(configFile.text);
		// Expected layout is {"config":[{"Int32":[{"rounds":"3"}]}]}: one single-key object per
		// type, each holding one single-key object per setting. Only the first key of each object
		// is read.
		SimpleJSON.JSONArray configArray = loadedNode["config"].AsArray;
		for (int typeNum = 0; typeNum < configArray.Count; typeNum++)
		{
			SimpleJSON.JSONClass classType = (SimpleJSON.JSONClass)configArray[typeNum];
			string typeString = classType.GetKeys()[0];
			SimpleJSON.JSONArray typedArray = classType[typeString].AsArray;
			System.Type type = GetTypeFromString(typeString);
			if (!loadedConfigData.ContainsKey(type))
			{
				loadedConfigData.Add(type, new Dictionary<string, object>());
			}
			for (int valueNum = 0; valueNum < typedArray.Count; valueNum++)
			{
				SimpleJSON.JSONClass configName = (SimpleJSON.JSONClass)typedArray[valueNum];
				string nameToStore = configName.GetKeys()[0];
				// Add throws if a setting name is repeated under the same type.
				loadedConfigData[type].Add(nameToStore, GetObject(type, configName[nameToStore].Value));
			}
		}
	}

	public void SaveOutConfigValues()
	{
		SimpleJSON.JSONClass file = new SimpleJSON.JSONClass();
		SimpleJSON.JSONArray configArray = new SimpleJSON.JSONArray();
		foreach (KeyValuePair<System.Type, Dictionary<string, object>> kvp in loadedConfigData)
		{
			SimpleJSON.JSONArray array = new SimpleJSON.JSONArray();
			SimpleJSON.JSONClass typeHeader = new SimpleJSON.JSONClass();
			System.Type type = kvp.Key;
			foreach (KeyValuePair<string, object> value in kvp.Value)
			{
				SimpleJSON.JSONClass node = new SimpleJSON.JSONClass();
				SimpleJSON.JSONData v = GetData(type, value.Value);
				node.Add(value.Key, v);
				array.Add(node);
			}
			typeHeader.Add(type.Name, array);
			configArray.Add(typeHeader);
		}
		file.Add("config", configArray);
		// The path matches the resource that LoadInConfigValues loads, so a save followed by a
		// load returns the same values.
		System.IO.TextWriter tw = System.IO.File.CreateText(Application.dataPath + "/Resources/RuleConfig/Config.json");
		string fileContents = file.ToString();
		// The line breaks after closing braces only make the file easier to read; the JSON parser
		// ignores them.
		fileContents = fileContents.Replace("},", "},\n");
		tw.Write(fileContents);
		tw.Flush();
		tw.Close();
	}

	/// <summary>
	/// The first stored value wins. If the file set rounds to 5, registering rounds with 3 returns
	/// 5; otherwise 3 is stored and returned.
	/// </summary>
	public object RegisterAndReceiveConfig<T>(string name, object value)
	{
		System.Type type = typeof(T);
		if (!loadedConfigData.ContainsKey(type))
		{
			loadedConfigData.Add(type, new Dictionary<string, object>());
		}
		if (loadedConfigData[type].ContainsKey(name))
		{
			return loadedConfigData[type][name];
		}
		else
		{
			loadedConfigData[type].Add(name, value);
			return value;
		}
	}

	public static SimpleJSON.JSONData GetData(System.Type inType, object data)
	{
		switch (inType.Name)
		{
			case "Int32":
				// Values are written as ToString text that GetObject must parse back; vectors
				// depend on rwAlterEvent's readers accepting that vector text.
				return new SimpleJSON.JSONData(((int)data).ToString());
			case "Single":
				return new SimpleJSON.JSONData(((float)data).ToString(System.Globalization.CultureInfo.InvariantCulture));
			case "Vector3":
				return new SimpleJSON.JSONData(((Vector3)data).ToString("F9"));
			case "Vector2":
				return new SimpleJSON.JSONData(((Vector2)data).ToString("F9"));
			case "Boolean":
				return new SimpleJSON.JSONData(((bool)data).ToString());
			case "String":
				return new SimpleJSON.JSONData(((string)data).ToString());
			default:
				Debug.LogErrorFormat("Type {0} is not supported for Rule Config values", inType.Name);
				return new SimpleJSON.JSONData(string.Empty);
		}
	}

	public static object GetObject(System.Type inType, string JsonData)
	{
		switch (inType.Name)
		{
			case "Int32":
				return int.Parse(JsonData);
			case "Single":
				return float.Parse(JsonData, System.Globalization.CultureInfo.InvariantCulture);
			case "Vector3":
				return rwAlterEvent.Vec3FromString(JsonData);
			case "Vector2":
				return rwAlterEvent.Vec2FromString(JsonData);
			case "Boolean":
				return bool.Parse(JsonData);
			case "String":
				return JsonData;
			default:
				Debug.LogErrorFormat("Type {0} is not supported for Rule Config values", inType.Name);
				return string.Empty;
		}
	}
}
