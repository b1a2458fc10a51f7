/*
 * A picker that cycles through every loaded player profile and shows the current profile's name in
 * the Text component on the same object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class rwProfiePicker : rwPicker {

    private List<rwPlayerProfile> profiles;
    private Text display;

    public rwPlayerProfile Profile
    {
        get
        {
            return profiles[currentPickIndex];
        }
    }

    // Use this for initialization
    void Start () {
        profiles = rwStaticLoading.GetAllPlayerProfiles();
        maxPick = profiles.Count;
        display = GetComponent<Text>();
        display.text = profiles[currentPickIndex].name;
	}

    public override rwPickerType PickType
    {
        get
        {
            return rwPickerType.PROFILE;
        }
    }

    public override void PickLeft(bool testValidity = true)
    {
        // testValidity is not passed on, so the base step uses its default; the label is then
        // refreshed from the new index.
        base.PickLeft();
        display.text = profiles[currentPickIndex].name;
    }

    public override void PickRight(bool testValidity = true)
    {
        base.PickRight();
        display.text = profiles[currentPickIndex].name;
    }
}
