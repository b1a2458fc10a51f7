/*
 * Picks which rule of each pair is in force for the objects that use it. The rules are the
 * ruleBase components on this object, and a pair is the rwRuleTemplate<A,B> a rule derives from.
 * Each pair has one active rule at most: its default (named in the mode's ruleset, or else the rule
 * flagged active on the object), or one switched on by name for a time, after which the default
 * comes back. BeginRule runs when a rule is switched on and EndRule when it is switched off.
 * The rules' names, flags and time limits save to <basePath>/Saves/Rules/<object name>.json.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;

public class rwRuleMaster : MonoBehaviour
{
    // rule components on this object, gathered again when one is added
    private List<ruleBase> rules = new List<ruleBase>();
    private bool rulesChanged = true;

    // the active flag each rule had when this master first saw it
    private Dictionary<ruleBase, bool> initialActive = new Dictionary<ruleBase, bool>();

    // rules this master has begun, so that only those get EndRule
    private HashSet<ruleBase> begunRules = new HashSet<ruleBase>();

    // pair key -> rule name, as the game mode hands it over
    private Dictionary<string, string> defaultRuleset = new Dictionary<string, string>();

    // pair type -> its default rule
    private Dictionary<Type, ruleBase> defaultRules = new Dictionary<Type, ruleBase>();

    public void MarkRulesChanged()
    {
        rulesChanged = true;
    }

    // the rwRuleTemplate<A,B> type a rule derives from, or null
    public static Type GetPairType(Type ruleType)
    {
        for (Type t = ruleType; t != null; t = t.BaseType)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(rwRuleTemplate<,>))
            {
                return t;
            }
        }
        return null;
    }

    private void GatherRules()
    {
        bool hasLostRule = false;
        for (int i = 0; i < rules.Count; ++i)
        {
            if (rules[i] == null)
            {
                hasLostRule = true;
                break;
            }
        }

        if (!rulesChanged && !hasLostRule)
        {
            return;
        }

        rulesChanged = false;
        rules.Clear();
        rules.AddRange(GetComponents<ruleBase>());

        for (int i = 0; i < rules.Count; ++i)
        {
            if (!initialActive.ContainsKey(rules[i]))
            {
                initialActive.Add(rules[i], rules[i].isActive);
            }
        }

        BuildDefaults();
    }

    private void BuildDefaults()
    {
        defaultRules.Clear();

        foreach (KeyValuePair<string, string> pair in defaultRuleset)
        {
            ruleBase rule = FindRule(pair.Value);
            if (rule == null)
            {
                Debug.LogWarningFormat("Rule master {0} has no rule {1} for default {2}", name, pair.Value, pair.Key);
                continue;
            }

            Type pairType = GetPairType(rule.GetType());
            if (pairType != null)
            {
                defaultRules[pairType] = rule;
            }
        }

        // pairs the ruleset leaves out keep the rule that was flagged active on the object
        for (int i = 0; i < rules.Count; ++i)
        {
            Type pairType = GetPairType(rules[i].GetType());
            if (pairType != null && initialActive[rules[i]] && !defaultRules.ContainsKey(pairType))
            {
                defaultRules.Add(pairType, rules[i]);
            }
        }
    }

    private ruleBase FindRule(string ruleName)
    {
        for (int i = 0; i < rules.Count; ++i)
        {
            if (rules[i] != null && rules[i].ruleName == ruleName)
            {
                return rules[i];
            }
        }
        for (int i = 0; i < rules.Count; ++i)
        {
            if (rules[i] != null && rules[i].GetType().Name == ruleName)
            {
                return rules[i];
            }
        }
        return null;
    }

    private ruleBase GetDefaultRule(ruleBase rule)
    {
        ruleBase defaultRule = null;
        Type pairType = GetPairType(rule.GetType());
        if (pairType != null)
        {
            defaultRules.TryGetValue(pairType, out defaultRule);
        }
        return defaultRule;
    }

    public void SetDefaultRuleset(Dictionary<string, string> ruleset)
    {
        defaultRuleset = new Dictionary<string, string>(ruleset);
        rulesChanged = true;
    }

    // switches every rule off and each pair's default on
    public void RegisterAndSetRules()
    {
        rulesChanged = true;
        GatherRules();

        for (int i = 0; i < rules.Count; ++i)
        {
            StopRule(rules[i]);
        }

        List<ruleBase> defaults = new List<ruleBase>(defaultRules.Values);
        for (int i = 0; i < defaults.Count; ++i)
        {
            defaults[i].SetActiveAndDeactivateOthers(this, 0f);
        }

        Debug.LogFormat("Rule master {0} registered {1} rules, {2} defaults", name, rules.Count, defaults.Count);
    }

    public rwRuleTemplate<A, B> GetRuleTemplate<A, B>()
    {
        GatherRules();

        for (int i = 0; i < rules.Count; ++i)
        {
            if (rules[i] != null && rules[i].isActive)
            {
                rwRuleTemplate<A, B> rule = rules[i] as rwRuleTemplate<A, B>;
                if (rule != null)
                {
                    return rule;
                }
            }
        }
        return null;
    }

    // switches the named rule on in place of the others of its pair; a duration above 0 brings
    // the pair's default back after that many seconds
    public void SetActivateTemplate(string ruleName, float duration)
    {
        GatherRules();

        ruleBase rule = FindRule(ruleName);
        if (rule == null)
        {
            Debug.LogWarningFormat("Rule master {0} could not find rule {1}", name, ruleName);
            return;
        }

        rule.SetActiveAndDeactivateOthers(this, duration);
    }

    public bool IsRuleActive(string ruleName)
    {
        GatherRules();

        ruleBase rule = FindRule(ruleName);
        return rule != null && rule.isActive;
    }

    public void StartRule(ruleBase rule)
    {
        if (!rule.isActive)
        {
            rule.isActive = true;
            begunRules.Add(rule);
            rule.BeginRule();
        }
    }

    public void StopRule(ruleBase rule)
    {
        if (rule.isActive)
        {
            rule.isActive = false;
            if (begunRules.Remove(rule))
            {
                rule.EndRule();
            }
        }
    }

    // called by a rule whose time is up
    public void RevertToDefault(ruleBase rule)
    {
        GatherRules();

        ruleBase defaultRule = GetDefaultRule(rule);
        if (defaultRule == null)
        {
            StopRule(rule);
        }
        else if (defaultRule != rule)
        {
            defaultRule.SetActiveAndDeactivateOthers(this, 0f);
        }
    }

    // back to the defaults, keeping the rule components
    public void Reset()
    {
        GatherRules();

        for (int i = 0; i < rules.Count; ++i)
        {
            if (GetDefaultRule(rules[i]) != rules[i])
            {
                StopRule(rules[i]);
            }
        }

        List<ruleBase> defaults = new List<ruleBase>(defaultRules.Values);
        for (int i = 0; i < defaults.Count; ++i)
        {
            defaults[i].SetActiveAndDeactivateOthers(this, 0f);
        }
    }

    public void SaveOutValues(string basePath)
    {
        GatherRules();

        JSONClass jsonBase = new JSONClass();
        for (int i = 0; i < rules.Count; ++i)
        {
            JSONClass ruleValues = new JSONClass();
            ruleValues.Add("rule_name", new JSONData(rules[i].ruleName));
            ruleValues.Add("is_active", new JSONData(rules[i].isActive));
            ruleValues.Add("is_time_limited", new JSONData(rules[i].isTimeLimited));
            ruleValues.Add("time_limit", new JSONData(rules[i].timeLimit));

            jsonBase.Add(rules[i].GetType().Name, ruleValues);
        }

        Directory.CreateDirectory(basePath + "/Saves/Rules/");
        TextWriter tw = File.CreateText(basePath + "/Saves/Rules/" + gameObject.name + ".json");
        tw.Write(jsonBase.ToString());
        tw.Flush();
        tw.Close();
    }

    // applies a file written by SaveOutValues to the rules of the same types on this object
    public void LoadInValues(JSONClass baseNode)
    {
        GatherRules();

        for (int i = 0; i < rules.Count; ++i)
        {
            JSONNode ruleValues = baseNode[rules[i].GetType().Name];
            if (ruleValues == null)
            {
                continue;
            }

            Debug.LogFormat("Loading rule {0}", rules[i].GetType().Name);
            rules[i].ruleName = ruleValues["rule_name"];
            rules[i].isTimeLimited = ruleValues["is_time_limited"].AsBool;
            rules[i].timeLimit = ruleValues["time_limit"].AsFloat;

            if (ruleValues["is_active"].AsBool)
            {
                rules[i].SetActiveAndDeactivateOthers(this, rules[i].timeLimit);
            }
            else
            {
                StopRule(rules[i]);
            }
        }
    }
}
