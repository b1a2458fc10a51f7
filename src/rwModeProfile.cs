/*
 * Describes a game mode read from JSON: its name plus three string lists for allowed rules,
 * default rules and allowed cards, each copied in array order into a new list.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public struct rwModeProfile
{
    public string name;
    public List<string> allowedRules;
    public List<string> defaultRules;
    public List<string> allowedCards;
    
    static public rwModeProfile GetProfileFromJson(JSONNode node)
    {
        // Each list is newly created here, so a parsed profile starts with its own lists rather
        // than views over the JSON arrays.
        rwModeProfile profile = new rwModeProfile();
        profile.name = node["mode_name"];
        var rulesArray = node["rules_allowed"].AsArray;
        profile.allowedRules = new List<string>();
        for (int i = 0; i < rulesArray.Count; ++i)
        {
            profile.allowedRules.Add(rulesArray[i]);
        }
        rulesArray = node["rules_default"].AsArray;
        profile.defaultRules = new List<string>();
        for (int i = 0; i < rulesArray.Count; ++i)
        {
            profile.defaultRules.Add(rulesArray[i]);
        }
        var cardsArray = node["cards_allowed"].AsArray;
        profile.allowedCards = new List<string>();
        for (int i = 0; i < cardsArray.Count; ++i)
        {
            profile.allowedCards.Add(cardsArray[i]);
        }
        return profile;
    }
}
