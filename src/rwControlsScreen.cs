/*
 * Runs a controls screen as an input layer. Each player presses Select to mark ready or Back to
 * unready, and when every player is ready the countdown is set to 2 seconds. When the countdown
 * reaches zero, the next scene loads. readyList is kept index-aligned with the base layer's
 * actions list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Rewired;

public class rwControlsScreen : rwInputLayer
{
	public float timeRemainOnScreen;
	public string nextSceneToLoad;
	private bool isAllReady;

    public List<bool> readyList;

    public Text timerUI;

	// Use this for initialization
	void Start ()
    {
		OnStart ();
	}

	void OnDestroy()
	{
		// Detaches this layer from the input controller when the object goes away.
		rwInputController.Instance.RemoveLayer(this);
	}
	
	// Update is called once per frame
	void Update ()
    {
		ProcessInput();

		// The countdown only runs while positive, and it clamps to zero, so NextScene is called
		// once.
		if (timeRemainOnScreen > 0.0f)
		{
			timeRemainOnScreen -= Time.deltaTime;
			if (timeRemainOnScreen < 0.0f)
			{
				timeRemainOnScreen = 0.0f;
			}

            // Formats the float rounded to two digits, so 3.6 shows as "04".
            timerUI.text = string.Format("{0:00}", timeRemainOnScreen);

			if (timeRemainOnScreen <= 0.0f)
			{
                NextScene();
			}
		}

        if(!isAllReady)
        {
            // An empty list never counts as all ready.
            isAllReady = readyList.Count > 0;

            for(int i = 0; i < readyList.Count; ++i)
            {
                if(!readyList[i])
                {
                    isAllReady = false;
                    break;
                }
            }

            if(isAllReady)
            {
                // Overrides whatever time remains. Because isAllReady stays true, this happens
                // only once until DeviceRemoved clears it.
                timeRemainOnScreen = 2.0f;
            }
        }
    }

    void NextScene()
    {
        rwLoadingScreen.LoadScene(nextSceneToLoad);
    }

    public override void ProcessInput()
    {
        if (!CanReceive())
        {
            return;
        }

        base.ProcessInput();

        for (int i = 0; i < actions.Count; ++i)
        {
            if (actions[i].Device.GetButtonDown("Select"))
            {
                // Entry i tracks actions[i], so both lists must stay the same length.
                readyList[i] = true;
            }
            else if(actions[i].Device.GetButtonDown("Back"))
            {
                readyList[i] = false;
            }
        }
    }

    public override void InitLayer(List<rwInputDevice> currentInputs)
    {
        base.InitLayer(currentInputs);
        // Starts every device as not ready.
        readyList = new List<bool>(new bool[actions.Count]);
    }

    public override bool DeviceAdded(Player additionalDevice, int index)
    {
        bool result = false;
        if(base.DeviceAdded(additionalDevice, index))
        {
            readyList.Add(false);
            result = true;
        }

        return result;
    }

    public override bool DeviceRemoved(Player device, int index)
    {
        bool result = false;
        if(base.DeviceRemoved(device, index))
        {
            // Rebuilt as all false after a removal, so every player must confirm again.
            readyList.Clear();
            for (int i = 0; i < actions.Count; ++i)
            {
                readyList.Add(false);
            }

            isAllReady = false;

            result = true;
        }

        return result;
    }
}
