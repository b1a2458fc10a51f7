/*
 * Stores named tuning values for one object, grouped first by value type and then by name, with a
 * matching table of change listeners under the same two keys. InitValue registers a listener and
 * seeds a default. The SetValue and MultValue overloads write a value and then notify its
 * listener, and GetValue reads it back. SaveOutValues writes the store as JSON keyed by type name,
 * LoadInValues applies such JSON to types already present, and the static helpers scan every saved
 * board file under the data path for names and types.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;
using System.IO;
using System.Globalization;
using FullInspector;


public class rwBlackboard : MonoBehaviour
{
	public delegate void ValueChanged(object value);
	private static Dictionary<string, int> at;
	/// <summary>
	/// The outer key is the value's Type and the inner key is the variable name, so the same name
	/// under two types is kept as two separate values.
	/// </summary>
	Dictionary<Type, Dictionary<string, object>> values = new Dictionary<Type, Dictionary<string, object>>();
	/// <summary>
	/// Mirrors the layout of values, but a name can have a listener before it has a value, and the
	/// reverse.
	/// </summary>
	Dictionary<Type, Dictionary<string, ValueChanged>> callbacks = new Dictionary<Type, Dictionary<string, ValueChanged>>();
	
	/// <summary>
	/// Collects every variable name stored under the JSON key t.Name (for example "Single" for
	/// float) across all saved board files; a name found in several files appears once per file.
	/// </summary>
	public static List<string> GetAllVariableNamesOfType(Type t)
	{
		List<string> temp = new List<string>();
		string[] files = Directory.GetFiles ((Application.dataPath + "/Saves/Blackboards/"), "*.json");
		Debug.Log ("Loaded: " + files.Length);
		for(int i = 0; i < files.Length; i++)
		{		
			string result = System.IO.File.ReadAllText(files[i]);
			Debug.Log(result);
			JSONClass baseNode = JSON.Parse(result).AsObject;
			// A file that lacks the type key or has malformed entries is logged and skipped; names
			// already added from that file before the failure stay in the list.
			try
			{
				var vars = baseNode[t.Name].AsArray;
				for(int v = 0; v < vars.Count; v++)
				{
					var keys = vars[v].AsObject.GetKeys();
					for(int k = 0; k < keys.Count; k++)
					{
						temp.Add(keys[k]);
					}
				}
			}
			catch {
				Debug.LogError(files[i] + " Did not contain type " + t.Name);
			}
		}
		return temp;
	}

	/// <summary>
	/// Works like the typed scan but walks every type key of every file, so the result mixes names
	/// of all types.
	/// </summary>
	public static List<string> GetAllVariableNames()
	{
		List<string> temp = new List<string>();
		string[] files = Directory.GetFiles ((Application.dataPath + "/Saves/Blackboards/"), "*.json");
		for(int i = 0; i < files.Length; i++)
		{		
			string result = System.IO.File.ReadAllText(files[i]);
			JSONClass baseNode = JSON.Parse(result).AsObject;
			try
			{
				var keysTypes = baseNode.GetKeys();
				for(int kt = 0; kt < keysTypes.Count; kt++)
				{
					var vars = baseNode[keysTypes[kt]].AsArray;
					for(int v = 0; v < vars.Count; v++)
					{
						var keys = vars[v].AsObject.GetKeys();
						for(int k = 0; k < keys.Count; k++)
						{
							temp.Add(keys[k]);
						}
					}
				}
			}
			catch {
				Debug.LogError(files[i] + " fuk");
			}
		}
		return temp;
	}

	/// <summary>
	/// Returns the type key (such as "Int32") of the first saved entry whose name matches, scanning
	/// files in the order Directory.GetFiles returns them, or "NONE" when no file holds the name.
	/// </summary>
	public static string GetAllTypeOfVariabe(string varName)
	{
		string[] files = Directory.GetFiles ((Application.dataPath + "/Saves/Blackboards/"), "*.json");
		Debug.Log ("Loaded: " + files.Length);
		for(int i = 0; i < files.Length; i++)
		{		
			string result = System.IO.File.ReadAllText(files[i]);
			Debug.Log(result);
			JSONClass baseNode = JSON.Parse(result).AsObject;
			try
			{
				var keys = baseNode.GetKeys();
				for(int k = 0; k < keys.Count; k++)
				{
					var values = baseNode[keys[k]].AsArray;
					for(int v = 0; v < values.Count; v++)
					{
						var inKeys = values[v].AsObject.GetKeys();
						for(int ik = 0; ik < inKeys.Count; ik++)
						{
							if(inKeys[ik] == varName)
							{
								return keys[k];
							}
						}
					}
				}
			}
			catch {
				Debug.LogErrorFormat ("Something went wrong reading {0}", files[i]);
			}
		}
		return "NONE";
	}

	/// <summary>
	/// Maps the Type.Name strings used as JSON keys back to types; any string not listed yields
	/// int.
	/// </summary>
	public static Type  GetTypeFromString(string inString)
	{
		switch (inString) {
		case "Int32":
			return typeof(int);
		case "Single":
			Debug.LogFormat("Returning float type");
			return typeof(float);
		case "Boolean":
			return typeof(bool);
		case "String":
			return typeof(string);
		case "Vector2":
			return typeof(Vector2);
		case "Vector3":
			return typeof(Vector3);
		default:
			return typeof(int);
		}
	}

	/// <summary>
	/// Reads only the types that already have a bucket in values, so InitValue or SetValue must
	/// have created them first; other type keys in the file are ignored.
	/// </summary>
	public void LoadInValues(JSONClass baseNode)
	{
		foreach (KeyValuePair<Type, Dictionary<string, object> > pair in values) {
			Debug.Log(pair.Key.Name);
			JSONArray array = baseNode[pair.Key.Name].AsArray;
			Debug.LogFormat("\t{0} values to apply", array.Count);
			for(int a = 0; a < array.Count; a++)
			{
				// Each array element is a one-entry object such as {"speed": "1.5"}. Only its
				// first key is read, its text is parsed for the bucket's type, and the result goes
				// through SetValue so that listeners fire.
				JSONClass t = array[a].AsObject;
				string key = t.GetKeys()[0];
				Debug.Log(key + " of " + pair.Key.Name);
				switch (pair.Key.Name) {
				case "Int32":
					Debug.Log("\t\tConverting: " + (string)t[key]);
					SetValue(key, typeof(int), int.Parse(t[key]));
					break;
				case "Single":
					Debug.Log("\t\tConverting: " + (string)t[key]);
					SetValue(key, typeof(float), float.Parse(t[key], CultureInfo.InvariantCulture));
					break;
				case "Boolean":
					Debug.Log("\t\tConverting: " + (string)t[key]);
					SetValue(key, typeof(bool), bool.Parse(t[key]));
					break;
				case "String":
					Debug.Log("\t\tConverting: " + (string)t[key]);
					SetValue(key, typeof(string), (string)t[key]);
					break;
				case "Vector2":
					Debug.Log("\t\tConverting: " + (string)t[key]);
					SetValue(key, typeof(Vector2), rwAlterEvent.Vec2FromString(t[key]));
					break;
				case "Vector3":
					Debug.Log("\t\tConverting: " + (string)t[key]);
					SetValue(key, typeof(Vector3), rwAlterEvent.Vec3FromString(t[key]));
					break;
				}
			}
		}
	}

	/// <summary>
	/// Builds one JSON object with a key per stored type, each holding an array of one-entry
	/// objects mapping name to value text. It then writes that object to
	/// basePath/Saves/Blackboards/ under the GameObject's name with a .json extension, replacing
	/// any earlier file of that name.
	/// </summary>
	public void SaveOutValues(string basePath)
	{
		JSONClass jsonBase = new JSONClass ();
		foreach (KeyValuePair<Type, Dictionary<string, object> > pair in values) {
			JSONArray array = new JSONArray ();
			Type t = pair.Key;
			Debug.Log ("Writing: " + t.Name);
			
			foreach (KeyValuePair<string, object> value in pair.Value) {
				JSONData val = null;
				// Type.Name gives names such as "Int32", "Single" and "Boolean", so those buckets
				// reach the default branch and are written as their invariant-culture text.
				switch (t.Name) {
				case "string":
					val = new JSONData ((string)value.Value);
					break;
				case "int":
					val = new JSONData ((int)value.Value);
					break;
				case "float":
					val = new JSONData ((float)value.Value);
					break;
				case "bool":
					val = new JSONData ((bool)value.Value);
					break;
				case "Vector3":
					string vec3 = ((Vector3)value.Value).ToString ("F9");
					val = new JSONData (vec3);
					break;
				case "Vector2":
					string vec2 = ((Vector2)value.Value).ToString ("F9");
					val = new JSONData (vec2);
					break;
				case "Color":
					string col = ((Color)value.Value).ToString (); 
					val = new JSONData (col);
					break;
				default:
					val = new JSONData (Convert.ToString (value.Value, CultureInfo.InvariantCulture));
					break;
				}
	
				Debug.Log("Adding " + value.Key);
				JSONClass variableType = new JSONClass ();
				variableType.Add (value.Key, val);
				array.Add (variableType);
			}
			
			jsonBase.Add (pair.Key.Name, array);
		}

		Directory.CreateDirectory(basePath + "/Saves/Blackboards/");
		TextWriter tw = File.CreateText(basePath + "/Saves/Blackboards/" + gameObject.name + ".json");
		tw.Write(jsonBase.ToString());
		tw.Flush();
		tw.Close ();
	}

	/// <summary>
	/// Copies each of other's values into this board and adds other's listeners without calling
	/// them; because overwrite is false, a name already present keeps its current value.
	/// </summary>
	public void CopyFrom(rwBlackboard other)
	{
		foreach (KeyValuePair<Type, Dictionary<string, object> > pair in other.values) {
			Type t = pair.Key;
			foreach (KeyValuePair<string, object> value in pair.Value) {
				// stored under its own type (not object), so typed reads find it
				GetType().GetMethod("InitValueNoCallbacks").MakeGenericMethod(t).Invoke(this, new object[] { value.Key, value.Value, other.callbacks[t][value.Key], false });
			}
		}
	}

	/// <summary>
	/// A second call for the same type and name adds its listener to the existing one instead of
	/// replacing it. The stored value changes only when it is absent or overwrite is true. Then
	/// only the listener passed here is called, once, with the current value, so a value set
	/// earlier, such as one loaded from a file, wins over defValue.
	/// </summary>
	public void InitValue<T>(string name, T defValue, ValueChanged callback, bool overwrite = false)
	{
		if (!values.ContainsKey (typeof(T))) {
			values[typeof(T)] = new Dictionary<string, object> ();
		}
		if (!callbacks.ContainsKey (typeof(T))) {
			callbacks[typeof(T)] = new Dictionary<string, ValueChanged> ();
		}
		
		if(callbacks[typeof(T)].ContainsKey(name))
		{
			callbacks[typeof(T)][name] += callback;
		}
		else
		{
			callbacks[typeof(T)][name] = callback;
		}
		
		if (!values[typeof(T)].ContainsKey (name) || overwrite == true) {
			values[typeof(T)][name] = defValue;
		}
		callback (values[typeof(T)][name]);
	}

	/// <summary>
	/// Registers exactly as InitValue does, but no listener is called.
	/// </summary>
	public void InitValueNoCallbacks<T>(string name, T defValue, ValueChanged callback, bool overwrite = false)
	{
		if (!values.ContainsKey (typeof(T))) {
			values[typeof(T)] = new Dictionary<string, object> ();
		}
		if (!callbacks.ContainsKey (typeof(T))) {
			callbacks[typeof(T)] = new Dictionary<string, ValueChanged> ();
		}
		
		if(callbacks[typeof(T)].ContainsKey(name))
		{
			callbacks[typeof(T)][name] += callback;
		}
		else
		{
			callbacks[typeof(T)][name] = callback;
		}
		
		if (!values[typeof(T)].ContainsKey (name) || overwrite == true) {
			values[typeof(T)][name] = defValue;
		}
	}
	
	/// <summary>
	/// Removes one subscription of callback from the listeners for that name; after Reset there
	/// are none left to remove.
	/// </summary>
	public void RemCallback<T>(string name, T defValue, ValueChanged callback)
	{
		if (callbacks.ContainsKey(typeof(T)) && callbacks[typeof(T)].ContainsKey(name))
			callbacks[typeof(T)][name] -= callback;
	}	

	/// <summary>
	/// The bucket is chosen by the compile-time T, so SetValue&lt;float&gt; and SetValue(name,
	/// typeof(float), value) reach the same entry; this overload skips names without a listener and
	/// logs nothing.
	/// </summary>
	public void SetValue<T>(string name, T value)
	{
		if (!values.ContainsKey (typeof(T))) {
			values[typeof(T)] = new Dictionary<string, object>();
		}
	
		values[typeof(T)][name] = value;
		if (callbacks.ContainsKey (typeof(T)) && callbacks[typeof(T)].ContainsKey (name)) {
			callbacks[typeof(T)][name](value);
		}
	}


	/// <summary>
	/// Multiplies the stored value in place, component by component for vectors: a stored Vector3
	/// (2, 1, 4) times (0.5, 3, 1) becomes (1, 3, 4), and the listener then receives the product.
	/// The value argument is unboxed with a direct cast, so it must be exactly the stored type.
	/// </summary>
	public void MultValue(string name, Type type, object value)
	{
		if (!values.ContainsKey(type)) {
			values[type] = new Dictionary<string, object>();
		}

		if(!values[type].ContainsKey(name))
		{
			Debug.LogWarning("\t\t\tNo value of name " + name + " in values");
			foreach(var pair in values[type])
			{
				Debug.LogWarning("\t\t\t\t" + pair.Key);
				if(name == pair.Key)
				{
					Debug.LogError("we shouldn't hit this?!");
				}
			}
		}

		if(type == typeof(int))
		{
			values[type][name] = (int)values[type][name] * ((int)value);
		}
		else if(type == typeof(float))
		{
			values[type][name] = (float)values[type][name] * ((float)value);
		}
		else if(type == typeof(Vector2))
		{
			Vector2 orig = (Vector2)values[type][name];
			Vector2 val = (Vector2)value;
			values[type][name] = new Vector2(orig.x * val.x, orig.y * val.y);
		}
		else if(type == typeof(Vector3))
		{
			Vector3 orig = (Vector3)values[type][name];
			Vector3 val = (Vector3)value;
			
			values[type][name] = new Vector3(orig.x * val.x, orig.y * val.y, orig.z * val.z);
		}
		else
		{
			Debug.LogError("COULD NOT MULTIPLY OF TYPE " + type.Name);
		}
		
		if(callbacks.ContainsKey (type)) {
			if(callbacks[type].ContainsKey(name))
			{
				callbacks[type][name](values[type][name]);
			}
			else
			{
				Debug.LogWarning("\t\t\tNo callback associated with this variable: " + name);
			}
		}
		else
		{
			Debug.LogWarning("\t\t\tNo callbacks associated with this type: " + type.Name);
		}
	}

	/// <summary>
	/// Parses the text according to the type name and forwards it to the Type overload; type names
	/// not listed do nothing, and text that does not parse throws from Parse.
	/// </summary>
	public void SetValue(string name, string type, string value)
	{
		switch(type)
		{
		case "Int32":
			SetValue(name, typeof(int), int.Parse(value));
			break;
		case "Single":
			SetValue(name, typeof(float), float.Parse(value, CultureInfo.InvariantCulture));
			break;
		case "Boolean":
			SetValue(name, typeof(bool), bool.Parse(value));
			break;
		case "String":
			SetValue(name, typeof(string), value);
			break;
		case "Vector2":
			SetValue(name, typeof(Vector2), rwAlterEvent.Vec2FromString(value));
			break;
		case "Vector3":
			SetValue(name, typeof(Vector3), rwAlterEvent.Vec3FromString(value));
			break;
		}
	}

	/// <summary>
	/// Always stores the value, creating a missing bucket if needed; a missing name or listener
	/// only produces warnings.
	/// </summary>
	public void SetValue(string name, Type type, object value)
	{
		if (!values.ContainsKey(type)) {
			values[type] = new Dictionary<string, object>();
			Debug.LogWarning("\t\t\tAdding type of " + type.Name + " to values");
		}

		if(!values[type].ContainsKey(name))
		{
			Debug.LogWarning("\t\t\tNo value of name " + name + " in values");
			foreach(var pair in values[type])
			{
				Debug.LogWarning("\t\t\t\t" + pair.Key);
				if(name == pair.Key)
				{
					Debug.LogError("WHAT THE FUCK YO");
				}
			}
		}

		values[type][name] = value;
		if(callbacks.ContainsKey (type)) {
			if(callbacks[type].ContainsKey(name))
			{
				callbacks[type][name](value);
			}
			else
			{
				Debug.LogWarning("\t\t\tNo callback associated with this variable: " + name);
			}
		}
		else
		{
			Debug.LogWarning("\t\t\tNo callbacks associated with this type: " + type.Name);
		}
	}

	/// <summary>
	/// Compares by ToString text, so 1.50f and 1.5f both print "1.5" and count as equal; a missing
	/// type or name also returns true.
	/// </summary>
	public bool IsValueEqual(string name, Type type, object value)
	{
		if (!values.ContainsKey (type)) {
			return true;
		}
		if(values[type].ContainsKey(name))
		{
			bool changed = (value.ToString() != values[type][name].ToString());
			return !changed;
		}
		return true;
	}

	public bool HasValue(string name, Type type)
	{
		if (!values.ContainsKey (type)) {
			return false;
		}
		if(!values[type].ContainsKey(name))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// When the type has no bucket yet, this creates it and stores defaultValue under name, so
	/// later reads see it; when only the name is missing, the default is returned without being
	/// stored. The stored object is cast to T.
	/// </summary>
	public T GetValue<T>(string name, T defaultValue)
	{
		if (!values.ContainsKey (typeof(T))) {
			values[typeof(T)] = new Dictionary<string, object>();
			values[typeof(T)][name] = defaultValue;
		}
		if (!values[typeof(T)].ContainsKey (name)) {
			return defaultValue;
		}

		return (T)values [typeof(T)][name];
	}

	/// <summary>
	/// Drops all values and listeners, so each user must call InitValue again before it is
	/// notified.
	/// </summary>
	public void Reset()
	{
		foreach(var pair in values)
		{
			pair.Value.Clear();
		}
		values.Clear ();
		
		foreach(var pair in callbacks)
		{
			pair.Value.Clear();
		}
		callbacks.Clear ();
	}
}
