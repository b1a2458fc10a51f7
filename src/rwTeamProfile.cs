/*
 * Holds a team's identity, materials, colors and win effect, and moves them between JSON and
 * memory. GetProfileFromJson parses a team node, GetJsonFromProfile writes the same keys back, and
 * CopyFrom overwrites one profile with another's values. Because this is a struct holding lists
 * and a color scheme object, copies of a profile share those objects.
 */
using System.Collections.Generic;
using SimpleJSON;

public struct rwTeamProfile
{
    public string teamName;
    public List<string> goalMaterialNames;
    public List<string> diasMaterialNames;

    public bool useColor;
    public rwColorScheme colorScheme;
    public int teamId;

    //vfx
    public string winningVFXPrefab;

    public bool isPlayerTeam;

    /// <summary>
    /// Sets defaults for a named team: no color use, id 0, winningVFXPrefab "none", empty lists and
    /// a new color scheme, marked as a player team.
    /// </summary>
    public rwTeamProfile(string name)
    {
        teamName = name;
        useColor = false;
        teamId = 0;
        winningVFXPrefab = "none";
        colorScheme = new rwColorScheme();
        goalMaterialNames = new List<string>();
        diasMaterialNames = new List<string>();
        isPlayerTeam = true;
    }

    /// <summary>
    /// Needs this profile's lists and color scheme to exist already. The lists are cleared and
    /// refilled element by element rather than pointed at other's lists.
    /// </summary>
    public void CopyFrom(rwTeamProfile other)
    {
        teamName = other.teamName;
        useColor = other.useColor;
        teamId = other.teamId;
        winningVFXPrefab = other.winningVFXPrefab;
        colorScheme.CopyFrom(other.colorScheme);
        isPlayerTeam = other.isPlayerTeam;

        goalMaterialNames.Clear();
        for (int i = 0; i < other.goalMaterialNames.Count; ++i)
        {
            goalMaterialNames.Add(other.goalMaterialNames[i]);
        }
        
        diasMaterialNames.Clear();
        for (int i = 0; i < other.diasMaterialNames.Count; ++i)
        {
            diasMaterialNames.Add(other.diasMaterialNames[i]);
        }
    }

    static public rwTeamProfile GetProfileFromJson(JSONNode node)
    {
        // The parameterless struct constructor leaves every field at its default, so each list and
        // the color scheme are created below.
        rwTeamProfile profile = new rwTeamProfile();
        profile.teamName = node["name"];
        profile.winningVFXPrefab = node["winning_vfx"];
        profile.teamId = node["id"].AsInt;
        // bool.Parse accepts only true or false, in any letter case, and throws otherwise.
        // GetJsonFromProfile writes the True or False that bool.ToString gives, so saved profiles
        // read back.
        profile.useColor = bool.Parse(node["material_use_color"]);
        profile.isPlayerTeam = node["is_PlayerTeam"].AsBool;
        var goalMatArray = node["goal_materials"].AsArray;
        profile.goalMaterialNames = new List<string>();
        for (int i = 0; i < goalMatArray.Count; ++i)
        {
            profile.goalMaterialNames.Add(goalMatArray[i]);
        }

        goalMatArray = node["dias_materials"].AsArray;
        profile.diasMaterialNames = new List<string>();
        for (int i = 0; i < goalMatArray.Count; ++i)
        {
            profile.diasMaterialNames.Add(goalMatArray[i]);
        }

        var colors = node["colors"].AsArray;
        profile.colorScheme = new rwColorScheme();
        for (int i = 0; i < colors.Count; ++i)
        {
            profile.colorScheme.SetColor(i, rwAlterEvent.ColorFromString(colors[i]));
        }
        return profile;
    }

    public JSONClass GetJsonFromProfile()
    {
        JSONClass node = new JSONClass();
        node.Add("name", new JSONData(teamName));
        // The id is stored as a string and read back with AsInt.
        node.Add("id", new JSONData(teamId.ToString()));
        node.Add("winning_vfx", new JSONData(winningVFXPrefab));
        node.Add("material_use_color", new JSONData(useColor.ToString()));
        node.Add("is_PlayerTeam", new JSONData(isPlayerTeam));

        JSONArray array = new JSONArray();
        // With no color scheme, an empty colors array is written.
        if (colorScheme != null)
        {
            for (int i = 0; i < colorScheme.colorList.Count; ++i)
            {
                array.Add(new JSONData(rwAlterEvent.ProfileStringFromColor(colorScheme.colorList[i])));
            }
        }
        node.Add("colors", array);


        array = new JSONArray();
        for (int i = 0; i < diasMaterialNames.Count; ++i)
        {
            array.Add(new JSONData(diasMaterialNames[i]));
        }
        node.Add("dias_materials", array);


        array = new JSONArray();
        for (int i = 0; i < goalMaterialNames.Count; ++i)
        {
            array.Add(new JSONData(goalMaterialNames[i]));
        }
        node.Add("goal_materials", array);
        return node;
    }
}
