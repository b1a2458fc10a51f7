/*
 * Turns a JSON alter description into a typed value and writes it to the blackboards of target
 * objects. The "type" string is mapped to rwValueType. GetValues parses the "values" array into a
 * list of that kind and, while valueSelectIndex is still -1, picks one entry at random.
 * GetParsedValue then returns that entry, or the only entry. DoesAlterChangeGame uses the same
 * value to report whether any target would change, and PerformAlter writes it, falling back to the
 * global persistence board; since the index is only drawn while it is -1, the check and the write
 * use the same pick.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

using SimpleJSON;


public class rwAlterValueHelper : rwAlterEventHelper {

    /// <summary>
    /// Value kinds an alter can carry; OBJ is never produced from a type string, and NONE_ERR marks
    /// a name that was not recognised.
    /// </summary>
    public enum rwValueType {
        BOOL,
        INT,
        FLOAT,
        VECTOR2,
        VECTOR3,
        STRING,
        OBJ,
        COLOR,
        NONE_ERR
    };

    static Dictionary<string, int> AlterTypeDictionary;
    static Dictionary<string, int> AlterChangeDictionary;

    /// <summary>
    /// Accepts both the short names used in data ("int", "vec3") and CLR or Unity type names
    /// ("Int32", "Single", "UnityEngine.Color"), so a type written either way maps to the same
    /// kind; any other string, null included, falls to the default and gives NONE_ERR.
    /// </summary>
    public static rwValueType GetValueTypeFromString(string str) {
        rwValueType retVal = rwValueType.NONE_ERR;
        switch (str) {
            case "int":
            case "Int32":
                retVal = rwValueType.INT;
                break;

            case "float":
            case "Single":
                retVal = rwValueType.FLOAT;
                break;

            case "bool":
            case "Bool":
                retVal = rwValueType.BOOL;
                break;

            case "vec2":
            case "UnityEngine.Vector2":
                retVal = rwValueType.VECTOR2;
                break;

            case "vec3":
            case "UnityEngine.Vector3":
                retVal = rwValueType.VECTOR3;
                break;

            case "color":
            case "Color":
            case "UnityEngine.Color":
                retVal = rwValueType.COLOR;
                break;

            case "str":
            case "String":
                retVal = rwValueType.STRING;
                break;

            default:
                retVal = rwValueType.NONE_ERR;
                break;
        }

        return retVal;
    }

    /// <summary>
    /// Accepts exactly the strings that GetValueTypeFromString maps to a kind other than NONE_ERR,
    /// so the two lists must be kept in step when a type is added.
    /// </summary>
    public static bool IsValidValueType( string inVal ) {
        switch (inVal) {
            case "int":
            case "Int32":

            case "float":
            case "Single":

            case "bool":
            case "Bool":

            case "vec2":
            case "UnityEngine.Vector2":

            case "vec3":
            case "UnityEngine.Vector3":

            case "str":
            case "String":
            case "color":
            case "Color":
            case "UnityEngine.Color":
                return true;
        }

        return false;
    }


    /// <summary>
    /// Returns true when at least one non-null target already holds "alter_name" with the
    /// blackboard type and its stored value differs from the one this alter would write. Targets
    /// without the value are ignored, so an empty or all-null list gives false.
    /// </summary>
    public override bool DoesAlterChangeGame(JSONNode data, List<rwBase> targets) {
        bool retVal = false;
        string boardVal = ( string )data["alter_name"];

        rwValueType type = GetValueTypeFromString( ( string )data["type"] );

        List<System.Object> PotentialValues;
        GetValues(data, type, out PotentialValues);

        System.Type blackboardType = GetType(type);

        for (int ii = 0; ii < targets.Count; ii++) {
            if (targets[ii] != null && targets[ii].board.HasValue(boardVal, blackboardType) && targets[ii].board.HasValue(boardVal, blackboardType) &&
                !targets[ii].board.IsValueEqual(boardVal, blackboardType, GetParsedValue(PotentialValues, type))) {
                retVal = true;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Writes the chosen value to every target that holds "alter_name" with the matching type. A
    /// null target, or one lacking the value, sends the write to the global persistence board
    /// instead, once per such target, so the value still lands somewhere when its owner is gone.
    /// </summary>
    public override void PerformAlter(JSONNode data, List<rwBase> targets) {
        string boardVal = ( string )data["alter_name"];

        rwValueType type = GetValueTypeFromString( ( string )data["type"] );

        List<System.Object> PotentialValues;
        GetValues(data, type, out PotentialValues);


        System.Type blackboardType = GetType(type);

        // Make sure we aren't deleting this thing forever
        for (int ii = 0; ii < targets.Count; ii++) {
            if (targets[ii] == null) {
                Debug.LogWarningFormat("PerformAlter (Value) Target {0} was null for {1} ", ii, boardVal);
            }
            if (targets[ii] != null && targets[ii].board.HasValue(boardVal, blackboardType)) {
                targets[ii].board.SetValue(boardVal, blackboardType, GetParsedValue(PotentialValues, type));
            }
            else {
                Debug.LogWarning("PerformAlter (Value) Target was null or did not have value for " + boardVal);
                rwPersistanceManager.Global().board.SetValue(boardVal, blackboardType, GetParsedValue(PotentialValues, type));
            }
        }
    }

    /// <summary>
    /// Builds potentialValues from data["values"], converting each element by kind: bools and
    /// numbers through SimpleJSON, strings as their text, vectors and colours through rwAlterEvent
    /// helpers, OBJ as the raw node; NONE_ERR adds nothing. An exception stops the loop, keeps the
    /// entries parsed so far and logs the card name. Example: values ["1","4","9"] with INT give
    /// [1,4,9].
    /// </summary>
    public void GetValues(JSONNode data, rwValueType type, out List<System.Object> potentialValues) {
        potentialValues = new List<object>();

        JSONArray values = data["values"].AsArray;
        try {
            for (int ii = 0; ii < values.Count; ii++) {
                switch (type) {
                    case rwValueType.BOOL:
                        potentialValues.Add(values[ii].AsBool);
                        break;
                    case rwValueType.FLOAT:
                        potentialValues.Add(values[ii].AsFloat);
                        break;
                    case rwValueType.INT:
                        potentialValues.Add(values[ii].AsInt);
                        break;
                    case rwValueType.STRING:
                        potentialValues.Add(values[ii].Value);
                        break;
                    case rwValueType.VECTOR2:
                        potentialValues.Add(rwAlterEvent.Vec2FromString(values[ii].Value));
                        break;
                    case rwValueType.VECTOR3:
                        potentialValues.Add(rwAlterEvent.Vec3FromString(values[ii].Value));
                        break;
                    case rwValueType.COLOR:
                        potentialValues.Add(rwAlterEvent.ColorFromString(values[ii].Value));
                        break;
                    case rwValueType.OBJ:
                        potentialValues.Add(values[ii]);
                        break;
                }
            }

        }
        catch (Exception e) {
            Debug.LogError("Could not load card " + ( string )data["name"] + " it is invalid");
            Debug.LogError(e.Message);
        }

        // The integer overload of Random.Range excludes its upper bound, so three values give an
        // index from 0 to 2, and an empty list gives 0.
        if (valueSelectIndex == -1) {
            valueSelectIndex = UnityEngine.Random.Range(0, potentialValues.Count);
        }
    }

    /// <summary>
    /// Maps a kind to the System.Type used for blackboard lookups; OBJ and NONE_ERR fall back to
    /// object.
    /// </summary>
    public static Type GetType(rwValueType type) {
        Type blackboardType = typeof(System.Object);
        switch (type) {
            case rwValueType.BOOL:
                blackboardType = typeof(bool);
                break;
            case rwValueType.INT:
                blackboardType = typeof(Int32);
                break;
            case rwValueType.FLOAT:
                blackboardType = typeof(float);
                break;
            case rwValueType.STRING:
                blackboardType = typeof(string);
                break;
            case rwValueType.VECTOR2:
                blackboardType = typeof(Vector2);
                break;
            case rwValueType.COLOR:
                blackboardType = typeof(Color);
                break;
            case rwValueType.VECTOR3:
                blackboardType = typeof(Vector3);
                break;
        }

        return blackboardType;
    }


    /// <summary>
    /// Returns the entry at valueSelectIndex, unboxed to the CLR type of the kind and boxed again
    /// as object; an entry of any other type makes the cast throw.
    /// </summary>
    private System.Object GetParsedRandValue(List<System.Object> potentialValues, rwValueType type) {
        System.Object retVal = null;
        switch (type) {
            case rwValueType.BOOL:
                retVal = (( bool )potentialValues[valueSelectIndex]);
                break;
            case rwValueType.INT:
                retVal = (( int )potentialValues[valueSelectIndex]);
                break;
            case rwValueType.FLOAT:
                retVal = (( float )potentialValues[valueSelectIndex]);
                break;
            case rwValueType.STRING:
                retVal = (( string )potentialValues[valueSelectIndex]);
                break;
            case rwValueType.VECTOR2:
                retVal = (( Vector2 )potentialValues[valueSelectIndex]);
                break;
            case rwValueType.VECTOR3:
                retVal = (( Vector3 )potentialValues[valueSelectIndex]);
                break;
            case rwValueType.COLOR:
                retVal = (( Color )potentialValues[valueSelectIndex]);
                break;
            case rwValueType.OBJ:
                retVal = (( System.Object )potentialValues[valueSelectIndex]);
                break;
        }

        return retVal;

    }

    /// <summary>
    /// With several candidates the randomly selected one is returned; with exactly one, index 0 is
    /// used whatever valueSelectIndex holds. An empty list logs an error and calls
    /// Debug.DebugBreak.
    /// </summary>
    private System.Object GetParsedValue(List<System.Object> potentialValues, rwValueType type) {
        System.Object retVal = null;

        if (potentialValues.Count > 1) {
            return GetParsedRandValue(potentialValues, type);
        }
        else if (potentialValues.Count == 0) {
            Debug.LogError("no potential values");
            Debug.DebugBreak();
        }

        switch (type) {
            case rwValueType.BOOL:
                retVal = (( bool )potentialValues[0]);
                break;
            case rwValueType.INT:
                retVal = (( int )potentialValues[0]);
                break;
            case rwValueType.FLOAT:
                retVal = (( float )potentialValues[0]);
                break;
            case rwValueType.STRING:
                retVal = (( string )potentialValues[0]);
                break;
            case rwValueType.VECTOR2:
                retVal = (( Vector2 )potentialValues[0]);
                break;
            case rwValueType.VECTOR3:
                retVal = (( Vector3 )potentialValues[0]);
                break;
            case rwValueType.COLOR:
                retVal = (( Color )potentialValues[0]);
                break;
            case rwValueType.OBJ:
                retVal = (( System.Object )potentialValues[0]);
                break;
        }

        return retVal;
    }
}
