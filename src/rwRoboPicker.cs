/*
 * The model picker of a player slot. It shows the chosen robot model at rootLoc, turned toward the
 * slot's picker camera, which it places in front of the model. Picking left or right swaps the
 * model shown and names it on the slot; Rotate spins the shown model; DestroyPicker removes it.
 * ModelIndex is the chosen model, as the loaded models are numbered.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwRoboPicker : rwPicker
{
    public Camera pickerCam;
    public Vector3 rootLoc;
    [Tooltip("Where the picker camera sits relative to the shown model")]
    public Vector3 cameraOffset = new Vector3(0f, 1.5f, 4f);
    [Tooltip("Point on the model the picker camera looks at, relative to rootLoc")]
    public Vector3 lookOffset = new Vector3(0f, 1f, 0f);

    protected GameObject shownModel;

    public int ModelIndex { get { return currentPickIndex; } }

    public override rwPickerType PickType
    {
        get
        {
            return rwPickerType.MODEL;
        }
    }

    public override void Init()
    {
        maxPick = rwStaticLoading.GetNumModels();
        base.Init();
        ShowModel();
    }

    public override void PickLeft(bool testValidity = true)
    {
        base.PickLeft(testValidity);
        ShowModel();
    }

    public override void PickRight(bool testValidity = true)
    {
        base.PickRight(testValidity);
        ShowModel();
    }

    public override void RefreshData()
    {
        ShowModelName();
    }

    public override void Rotate(Vector2 amt)
    {
        if (shownModel && amt.x != 0f)
        {
            shownModel.transform.Rotate(0f, amt.x, 0f);
        }
    }

    public void DestroyPicker()
    {
        if (shownModel)
        {
            Destroy(shownModel);
        }
        shownModel = null;
    }

    protected void ShowModel()
    {
        DestroyPicker();
        if (maxPick <= 0)
        {
            return;
        }

        Vector3 camPos = rootLoc + cameraOffset;
        Vector3 facing = camPos - rootLoc;
        facing.y = 0f;
        Quaternion modelRot = facing.sqrMagnitude > 0f ? Quaternion.LookRotation(facing) : Quaternion.identity;

        GameObject modelPrefab = rwStaticLoading.GetLoadedModel(currentPickIndex);
        if (modelPrefab)
        {
            shownModel = Instantiate(modelPrefab, rootLoc, modelRot);
        }

        if (pickerCam)
        {
            pickerCam.transform.position = camPos;
            pickerCam.transform.LookAt(rootLoc + lookOffset);
        }

        ShowModelName();
    }

    protected void ShowModelName()
    {
        if (!parentSlot)
        {
            return;
        }
        List<string> modelNames = rwStaticLoading.GetLoadedModelNames();
        if (modelNames != null && currentPickIndex < modelNames.Count)
        {
            parentSlot.SetModelPick(modelNames[currentPickIndex]);
        }
    }
}
