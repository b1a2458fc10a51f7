/*
 * Builds field layouts from JSON. A field profile reads its name, scene, team limit and bounds,
 * then one team slot per entry of the teams array, a color scheme and a music list. Vector and
 * color strings are converted by rwAlterEvent helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public struct rwTeamSlot
{
    public Vector3 goalLocation;
    public Vector3 scoreUILocation;
    public Vector2 scoreUIOffset;
    static public rwTeamSlot GetProfileFromJson(JSONNode node)
    {
        // Every field is assigned before return, which C# requires for a struct local declared
        // without new.
        rwTeamSlot profile;
        profile.goalLocation = rwAlterEvent.Vec3FromString(node["goal_pos"]);
        profile.scoreUILocation = rwAlterEvent.Vec3FromString(node["score_ui_pos"]);
        profile.scoreUIOffset = rwAlterEvent.Vec2FromString(node["score_ui_anchor"]);
        return profile;
    }
}

public struct rwFeildProfile
{
    public string feild_name;
    public string scene_name;
    public int max_teams;
    public Vector3 feild_max_dim;
    public Vector3 field_min_dim;
    public rwColorScheme colorScheme;
    public List<String> musicNames;
    public List<rwTeamSlot> team_slots;

    static public rwFeildProfile GetProfileFromJson(JSONNode node)
    {
        rwFeildProfile profile = new rwFeildProfile();
        profile.feild_name = node["feild_name"];
        profile.scene_name = node["scene_name"];
        profile.max_teams = node["max_teams_count"].AsInt;
        profile.field_min_dim = rwAlterEvent.Vec3FromString(node["feild_min"]);
        profile.feild_max_dim = rwAlterEvent.Vec3FromString(node["feild_max"]);


        
        // Slots keep the JSON order, so index i of team_slots is the i-th entry of teams.
        profile.team_slots = new List<rwTeamSlot>();
        var teams = node["teams"].AsArray;
        for (int i = 0; i < teams.Count; ++i)
        {
            profile.team_slots.Add(rwTeamSlot.GetProfileFromJson(teams[i]));
        }
        var colors = node["colors"].AsArray;
        profile.colorScheme = new rwColorScheme();
        for (int i = 0; i < colors.Count; ++i)
        {
            // Each color goes to the scheme slot matching its position in the colors array.
            profile.colorScheme.SetColor(i, rwAlterEvent.ColorFromString(colors[i]));
        }
        var musicArray = node["music"].AsArray;
        profile.musicNames = new List<string>();
        for (int i = 0; i < musicArray.Count; ++i)
        {
            profile.musicNames.Add(musicArray[i]);
        }
        return profile;
    }
}
