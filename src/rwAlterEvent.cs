/*
 * Holds one card's list of alter entries read from JSON, decides whether they would change the
 * game, and applies them. SetValues fills the alter list; DoesAlterChangeGame and ApplyAlter then
 * walk it in order. For each entry they parse the "alter" type and "target" strings, turn the
 * target into a list of rwBase objects with CollectTargets, and pass the entry to the value,
 * multiplier or rule helper on the same GameObject. Item entries are spawned here instead. The
 * static string converters parse loosely formatted number lists into vectors and colors.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using SimpleJSON;


/// <summary>
/// The string forms of these values are parsed by GetTargetFromString and written by
/// GetStringFromTarget, and NONE_ERR marks text that could not be parsed.
/// </summary>
public enum rwAlterTarget
{
    ALL = 0,
    SELF,
    TEAM,
    OP_TEAM,
    SELECT,
    NONE_ERR,
}

/// <summary>
/// Values are parsed from the "alter" field by GetTypeFromString, and NONE_ERR marks text that
/// could not be parsed.
/// </summary>
public enum rwAlterType
{
    VARIABLE = 0, //we just change the value of something that's running. no special restart needed
    MAP, //we have to change the background
    RULE, //we have to change a rule or new rule behavior (does not apply to movespeed or jump height)
    ITEM, //spawn a new item
    PLAYER_ITEM, //assigns an item to the player, or assign an already spawned in item to a player
    NONE_ERR,
    MULTIPLIER
}

[RequireComponent(typeof(rwAlterValueHelper), typeof(rwAlterRuleHelper))]
[RequireComponent(typeof(rwAlterMultHelper))]
public class rwAlterEvent : MonoBehaviour
{
    public string alter_name;
    public string flavorText;
    public rwCardType cardType;
    public Texture2D texture;
    public List<JSONNode> alters = new List<JSONNode>();
    public bool isThoughtful = false;

    /// <summary>
    /// Matches signed integers or decimals with digits before the point, so "(1.5, -2, 3)" yields
    /// "1.5", "-2" and "3"; ".5" would match only as "5".
    /// </summary>
    private static string regexVector = @"-?\d+(\.\d+)?";

    static Dictionary<string, int> ivValueMap;
    static Dictionary<string, int> iuRuleMap;

    rwAlterValueHelper valueHelper;
    rwAlterRuleHelper ruleHelper;
    rwAlterMultHelper multHelper;
    /// <summary>
    /// Index handed to the spawn controller for each item spawned from a player. ApplyAlter resets
    /// it to 0, and every player spawn in that call increases it by one.
    /// </summary>
    int itemSpawnCount = 0;

	void Start ()
    {
        GetHelpers();
        itemSpawnCount = 0;
    }
	
	/// <summary>
	/// Fetches the helpers on first use, because DoesAlterChangeGame or ApplyAlter may run before
	/// Start has.
	/// </summary>
	public virtual void GetHelpers () {
	    if(valueHelper == null)
        {
            valueHelper = gameObject.GetComponent<rwAlterValueHelper>();
            ruleHelper = gameObject.GetComponent<rwAlterRuleHelper>();
            multHelper = gameObject.GetComponent<rwAlterMultHelper>();
        }
	}

    /// <summary>
    /// Accepts only fully upper-case or fully lower-case spellings, so "Team" gives NONE_ERR and
    /// logs an error.
    /// </summary>
    public static rwAlterTarget GetTargetFromString(string str)
    {
        rwAlterTarget result = rwAlterTarget.NONE_ERR;
        switch (str)
        {
            case "ALL":
            case "all":
                result = rwAlterTarget.ALL;
                break;
            case "SELF":
            case "self":
                result = rwAlterTarget.SELF;
                break;
            case "team":
            case "TEAM":
                result = rwAlterTarget.TEAM;
                break;
            case "OP_TEAM":
            case "op_team":
                result = rwAlterTarget.OP_TEAM;
                break;
            case "SELECT":
            case "select":
                result = rwAlterTarget.SELECT;
                break;
            default:
                result = rwAlterTarget.NONE_ERR;
                Debug.LogError("ERROR: COULD NOT FIND ALTER TARGET");
                break;
        }
        return result;
    }

    /// <summary>
    /// Writes the lower-case spelling, which GetTargetFromString reads back to the same value;
    /// NONE_ERR becomes "NONE_ERR".
    /// </summary>
    public static string GetStringFromTarget(rwAlterTarget target)
    {
        string result = "NONE_ERR";
        switch (target)
        {
            case rwAlterTarget.ALL:
                result = "all";
                break;
            case rwAlterTarget.SELF:
                result = "self";
                break;
            case rwAlterTarget.OP_TEAM:
                result = "op_team";
                break;
            case rwAlterTarget.TEAM:
                result = "team";
                break;
            case rwAlterTarget.SELECT:
                result = "select";
                break;
        }
        return result;
    }


    /// <summary>
    /// Unlike the target parser, an unknown string returns NONE_ERR here without logging anything.
    /// </summary>
    public static rwAlterType GetTypeFromString(string str)
    {
        rwAlterType type = rwAlterType.NONE_ERR;

        switch (str)
        {
            case "VARIABLE":
            case "var":
            case "variable":
                type = rwAlterType.VARIABLE;
                break;
            case "MULTIPLIER":
            case "mult":
            case "multiplier":
                type = rwAlterType.MULTIPLIER;
                break;
            case "RULE":
            case "rule":
                type = rwAlterType.RULE;
                break;
            case "MAP":
            case "map":
                type = rwAlterType.MAP;
                break;
            case "ITEM":
            case "item":
                type = rwAlterType.ITEM;
                break;
            case "PLAYER_ITEM":
            case "player_item":
                type = rwAlterType.PLAYER_ITEM;
                break;
            default:
                type = rwAlterType.NONE_ERR;
                break;
        }

        return type;
    }

    void ApplyVisualChanges()
    {

    }

    /// <summary>
    /// Adds a default for each missing key and changes the passed node in place. The key list is
    /// read once, before anything is added. For example, {"alter_name":"x"} gains alter "variable",
    /// type "Int32", target "all", values ["1"] and duration "0".
    /// </summary>
    public static JSONNode ValidateNode(JSONClass InNode)
    {
        List<string> keys = InNode.GetKeys();
        if(!keys.Contains("alter"))
        {
            InNode.Add("alter", new JSONData("variable"));
            Debug.Log("Added alter");
        }
        if(!keys.Contains("type"))
        {
            InNode.Add("type", new JSONData("Int32"));
            Debug.Log("Added type");
        }
        if(!keys.Contains("alter_name"))
        {
            InNode.Add("alter_name", new JSONData("None"));
            Debug.Log("Added alter_name");
        }
        if(!keys.Contains("target"))
        {
            InNode.Add("target", new JSONData("all"));
            Debug.Log("Added target");
        }
        if(!keys.Contains("values"))
        {
            JSONArray temp = new JSONArray();
            temp.Add(new JSONData("1"));
            InNode.Add("values", temp);
            Debug.Log("Added values");
        }
        if(!keys.Contains("duration"))
        {
            InNode.Add("duration", new JSONData("0"));
            Debug.Log("Added duration");
        }
        return InNode;
    }


    /// <summary>
    /// Appends each entry of the "alters" array to the existing list without clearing it, so a
    /// second call adds to what is already there.
    /// </summary>
    public virtual void SetValues(JSONNode data)
    {
        alter_name = (string)data["name"];
        flavorText = (string)data["flavor_text"];
        try
        {
            cardType = rwSlapCard.GetCardTypeFromString((string)data["card_type"]);
        }
        catch
        {
            // Any exception thrown while reading card_type leaves the card as UNKNOWN instead of
            // stopping the load.
            cardType = rwCardType.UNKNOWN;
            Debug.LogError(alter_name + " does not have a card_type");
        }
        JSONArray temp = data["alters"].AsArray;

        for (int i = 0; i < temp.Count; ++i)
        {
            alters.Add(temp[i]);
        }

        ApplyVisualChanges();
    }

    /// <summary>
    /// Reads "target" from the top level of the passed node, but reads "alter" from each element of
    /// its "alters" array. It returns false at the first value that fails to parse.
    /// </summary>
    public static bool IsValid(JSONNode incoming)
    {
        if(!IsValidTarget(incoming["target"]))
        {
            return false;
        }

        JSONArray temp = incoming["alters"].AsArray;

        for (int i = 0; i < temp.Count; ++i)
        {
            if(!IsValidAlter(temp[i]["alter"]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Goes through GetTargetFromString, so an invalid target also writes an error to the log.
    /// </summary>
    public static bool IsValidTarget(string target)
    {
        if (GetTargetFromString(target) == rwAlterTarget.NONE_ERR)
        {
            return false;
        }
        return true;
    }

    public static bool IsValidAlter(string alter)
    {
        if (GetTypeFromString(alter) == rwAlterType.NONE_ERR)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// SELF and SELECT both give only the instigator. TEAM, OP_TEAM and ALL read rosters through
    /// the instigator as an rwPlayer. For a non-player instigator, TEAM and OP_TEAM return an empty
    /// list and ALL returns only the global object. NONE_ERR also gives an empty list.
    /// </summary>
    public virtual List<rwBase> CollectTargets(rwBase initialInstigator, rwAlterTarget target)
    {
        List<rwBase> targets = new List<rwBase>();
        switch (target)
        {
            case rwAlterTarget.SELF:
                targets.Add(initialInstigator);
                break;
            case rwAlterTarget.TEAM:
                rwPlayer te = initialInstigator as rwPlayer;
                if (te != null)
                {
                    List<rwPlayer> p = te.team.roster;
                    for (int i = 0; i < p.Count; i++)
                    {
                        targets.Add(p[i]);
                    }
                }
                break;
            case rwAlterTarget.OP_TEAM:
                rwPlayer pl = initialInstigator as rwPlayer;
                if (pl != null)
                {
                    // Teams are told apart by TeamId, so every roster whose id differs from the
                    // instigator's is added.
                    List<rwTeam> teams = pl.team.scorekeep.GetTeamList();
                    for (int i = 0; i < teams.Count; i++)
                    {
                        if (teams[i].TeamId != pl.TeamId)
                        {
                            for (int j = 0; j < teams[i].roster.Count; j++)
                            {
                                targets.Add(teams[i].roster[j]);
                            }
                        }
                    }
                }
                break;
            case rwAlterTarget.ALL:
                // The global object always comes first, so rule and value changes aimed at
                // everyone also reach the global state.
                targets.Add(rwPersistanceManager.Global());
                rwPlayer pla = initialInstigator as rwPlayer;
                if (pla != null)
                {
                    List<rwTeam> teams = pla.team.scorekeep.GetTeamList();
                    for (int i = 0; i < teams.Count; i++)
                    {
                        for (int j = 0; j < teams[i].roster.Count; j++)
                        {
                            targets.Add(teams[i].roster[j]);
                        }
                    }
                }
                break;
            case rwAlterTarget.SELECT:
                targets.Add(initialInstigator);
                break;
        }

        return targets;
    }

    /// <summary>
    /// True if any entry would change the game. The loop does not stop early, so every helper check
    /// runs. ITEM, PLAYER_ITEM and MULTIPLIER entries always count, and MAP entries never do.
    /// </summary>
    public virtual bool DoesAlterChangeGame(rwBase instigator)
    {
        GetHelpers();
        bool result = false;
        for (int i = 0; i < alters.Count; ++i)
        {
            rwAlterType type = GetTypeFromString(alters[i]["alter"]);
            List<rwBase> targets = CollectTargets(instigator, GetTargetFromString(alters[i]["target"]));
            switch (type)
            {
                case rwAlterType.VARIABLE:
                    if(valueHelper.DoesAlterChangeGame(alters[i], targets)) { result = true; }
                    break;
                case rwAlterType.RULE:
                    if(ruleHelper.DoesAlterChangeGame(alters[i], targets)) { result = true; }
                    break;
                case rwAlterType.MAP:
                    break;
                case rwAlterType.ITEM:
                    result = true;
                    break;
                case rwAlterType.PLAYER_ITEM:
                    result = true;
                    break;
                case rwAlterType.MULTIPLIER:
                    result = true;
                    break;
            }

          
        }

        return result;
    }

    public virtual void ApplyAlter(rwBase instigator)
    {
        // Resets the spawn index so the items spawned by this call are numbered from 0.
        itemSpawnCount = 0;
        GetHelpers();
        for (int i = 0; i < alters.Count; ++i)
        {
            rwAlterType type = GetTypeFromString(alters[i]["alter"]);
            List<rwBase> targets = CollectTargets(instigator, GetTargetFromString(alters[i]["target"]));

            switch (type)
            {
                case rwAlterType.VARIABLE:
                    valueHelper.PerformAlter(alters[i], targets);
                    break;
                case rwAlterType.MULTIPLIER:
                    multHelper.PerformAlter(alters[i], targets);
                    break;
                case rwAlterType.RULE:
                    ruleHelper.PerformAlter(alters[i], targets);
                    break;
                case rwAlterType.MAP:
                    break;
                case rwAlterType.ITEM:
                    // One spawn from the instigator, with the total number of entries passed as
                    // the spawn maximum.
                    SpawnItem(alters[i]["alter_name"], instigator, alters.Count);
                    break;
                case rwAlterType.PLAYER_ITEM:
                    // Spawns one item for each player target, with a maximum of 1. The shared
                    // index still increases across these spawns.
                    for(int j = 0; j < targets.Count; ++j)
                    {
                        if(targets[j] is rwPlayer)
                        {
                            SpawnItem(alters[i]["alter_name"], targets[j], 1);
                        }
                    }
                    
                    break;
            }
        }
    }

    /// <summary>
    /// A player originator, or one that contains a player, spawns the item from that player using
    /// the next spawn index and plays the spawn sound. Any other originator puts the item on a
    /// surface. A spawned object that has an rwBase is then parented to the originator.
    /// </summary>
    public void SpawnItem(string itemName, rwBase originator, int spawnMax)
    {
        GameObject newObj = null;
        if (originator.HasContainedType<rwPlayer>())
        {
            Debug.LogFormat("Spawning {0} from {1}", itemName, originator.name);
            newObj = rwGameMode.Instance.SpawnController.SpawnFromPlayer(itemName, originator.GetContainedObject<rwPlayer>(), itemSpawnCount++, spawnMax);
            rwAudioMaster.PlayClip(rwCueName.SPAWN_SFX, originator, 0f);
        }
        else
        {
            Debug.LogFormat("Spawning {0} as regular", itemName);
            newObj = rwGameMode.Instance.SpawnController.SpawnItemOnSurface(itemName);
        }
        if(newObj)
        {
            rwBase baseObj = newObj.GetComponent<rwBase>();
            if(baseObj)
            {
                baseObj.SetParent(originator);
            }
        }
        else
        {
            Debug.LogErrorFormat("Failed to spawn {0}", itemName);
        }
    }

    public virtual void ApplyThoughtfulUpdate(rwPlayer instigator)
    {
        Debug.LogError("ApplyThoughtfulUpdate() Unimplemented");
    }

    //STRING CONVERSIONS
    public static Vector2 Vec2FromString(string str)
    {
        MatchCollection numColle = Regex.Matches(str, regexVector);
        // Uses the first two numbers found. This method has no catch, so text with fewer than two
        // numbers throws to the caller.
        return new Vector2(float.Parse(numColle[0].Value, CultureInfo.InvariantCulture), float.Parse(numColle[1].Value, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Uses the first three numbers found. If parsing fails, the error is logged and Vector3.one is
    /// returned.
    /// </summary>
    public static Vector3 Vec3FromString(string str)
    {
        try
        {
            MatchCollection numColle = Regex.Matches(str, regexVector);
            return new Vector3(float.Parse(numColle[0].Value, CultureInfo.InvariantCulture), float.Parse(numColle[1].Value, CultureInfo.InvariantCulture), float.Parse(numColle[2].Value, CultureInfo.InvariantCulture));
        }
        catch(System.Exception e)
        {
            Debug.LogError(e.Message);
        }
        return Vector3.one;
    }

    /// <summary>
    /// Reads r, g, b and a from the first four numbers found. If parsing fails, the error is logged
    /// and white is returned.
    /// </summary>
    public static Color ColorFromString(string str)
    {
        try
        {
            MatchCollection numColle = Regex.Matches(str, regexVector);
            return new Color(float.Parse(numColle[0].Value, CultureInfo.InvariantCulture), float.Parse(numColle[1].Value, CultureInfo.InvariantCulture), float.Parse(numColle[2].Value, CultureInfo.InvariantCulture), float.Parse(numColle[3].Value, CultureInfo.InvariantCulture));
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
        return Color.white;
    }

    /// <summary>
    /// Writes each channel with two decimals using the invariant culture, for example
    /// "0.50,1.00,0.00,1.00". ColorFromString reads this format back.
    /// </summary>
    public static string ProfileStringFromColor(Color color)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0:0.00},{1:0.00},{2:0.00},{3:0.00}",
                    color.r,
                    color.g,
                    color.b,
                    color.a);
    }
}
