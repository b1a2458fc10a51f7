/*
 * The team picker of a player slot. It offers the teams the selected game mode allows (or, with
 * no mode, as many as it allows, numbered from zero) and shows the chosen team's name in its Text,
 * in the team's colour. TeamId is the id of the chosen team.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class rwTeamPicker : rwPicker
{
    protected List<rwTeamProfile> teams;
    protected Text display;

    public int TeamId
    {
        get
        {
            if (teams != null && currentPickIndex < teams.Count)
            {
                return teams[currentPickIndex].teamId;
            }
            return currentPickIndex;
        }
    }

    public override rwPickerType PickType
    {
        get
        {
            return rwPickerType.TEAM;
        }
    }

    public override void Init()
    {
        rwPersistantGameManager gameManager = rwPersistanceManager.Instance.GetGameManager();
        teams = gameManager.HasValidGameMode() ? gameManager.GetAllowedTeams() : null;
        maxPick = (teams != null) ? teams.Count : gameManager.GetGameModeMaxTeams();
        display = GetComponent<Text>();
        base.Init();
        RefreshData();
    }

    public override void PickLeft(bool testValidity = true)
    {
        base.PickLeft(testValidity);
        RefreshData();
    }

    public override void PickRight(bool testValidity = true)
    {
        base.PickRight(testValidity);
        RefreshData();
    }

    public override void RefreshData()
    {
        if (!display || teams == null || currentPickIndex >= teams.Count)
        {
            return;
        }
        display.text = teams[currentPickIndex].teamName;
        if (teams[currentPickIndex].colorScheme != null)
        {
            display.color = teams[currentPickIndex].colorScheme.GetColor(0);
        }
    }
}
