/*
 * Reads a goal profile's name and team goal material index from JSON into a value type.
 */
using SimpleJSON;

public struct rwGoalProfile
{
    public string name;
    public int goalMaterialIndex;

    static public rwGoalProfile GetProfileFromJson(JSONNode node)
    {
        rwGoalProfile profile;
        profile.name = node["name"];
        profile.goalMaterialIndex = node["team_goal_mat_index"].AsInt;

        return profile;
    }


}
