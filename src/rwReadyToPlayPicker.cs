/*
 * A picker that acts as a ready toggle. A pick, a left press or a right press each flip its
 * confirmed state, which it pushes to the owning slot through SetReady. It also switches the drop
 * text's wording, colour, size and flashers between the ready and not-ready looks.
 */
using UnityEngine;

public class rwReadyToPlayPicker : rwPicker
{
    rwPlayerSlot slotParent;

    private bool hasBeenConfirmed = false;
    public string NotReadyText = "READY?";
    public string ReadyText = "READY!";

    public int readySize = 0;
    public int notReadySize = 0;
    public GameObject readyFlashers;

    public rwUIDropText dropText;
    public Color unconfirmedColor;
    public Color confirmedColor;

    // Use this for initialization
    void Start ()
    {
        // The owning rwPlayerSlot must be exactly two levels up in the hierarchy.
        slotParent = transform.parent.parent.GetComponent<rwPlayerSlot>();

        dropText = GetComponent<rwUIDropText>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void Pick()
    {
        Confirmed();
    }

    public override void Confirmed()
    {
        // Each call flips the state, so calling it twice returns to where it started.
        hasBeenConfirmed = !hasBeenConfirmed;
        slotParent.SetReady(hasBeenConfirmed);

        if (hasBeenConfirmed)
        {
            dropText.ChangeText(ReadyText);
            dropText.ChangeColor(confirmedColor);
            dropText.ChangeFontSize(readySize);
            readyFlashers.SetActive(true);
        }
        else
        {
            dropText.ChangeText(NotReadyText);
            dropText.ChangeColor(unconfirmedColor);
            dropText.ChangeFontSize(notReadySize);
            readyFlashers.SetActive(false);
        }
    }

    public override void PickLeft(bool testValidity = true)
    {
        Pick();
    }


    public override void PickRight(bool testValidity = true)
    {
        Pick();
    }

    /// <summary>
    /// Disabling only clears a confirmed state, through the same toggle, so the slot and
    /// persistence are marked not ready too.
    /// </summary>
    public override void Disable()
    {
        if (hasBeenConfirmed)
            Confirmed();
    }
}
