/*
 * Drives a player's pedestal: it tints its meshes, shows the card count with a blink on change,
 * spawns pooled played-card labels and flips the card-type sprite when a new card is assigned.
 * SetCardType picks a flip direction, and Update turns the sprite a fixed angle each frame through
 * an out phase and an in phase. The sprite is swapped while it is edge-on, so the change is not
 * seen. The resting angle is 180 degrees about Y.
 */
using UnityEngine;

public class rwPlayerDias : MonoBehaviour 
{
    public GameObject cardType;
    public TextMesh cardCount;

    public rwEyeBlink cardBlink;

    public GameObject cardPlayedPrefab;

    private int lastCardCount;
    public int LastCardCount { get { return lastCardCount; } }

    public Sprite ballTexture;
    public Sprite playerTexture;
    public Sprite ruleTexture;
    public Sprite feildTexture;
    public Sprite itemTexture;

    private rwSlapCard nextCard;
    private rwSlapCard currentCard;

    public float flipSpeed = 1f;
    public float flipTime;

    /// <summary>
    /// Flip phase read by Update; SetCardType starts a flip, and Update moves it through its out
    /// and in phases back to idle.
    /// </summary>
    private FlipType flipStatus;

    public Vector3 playerSpawnLocation;
    public Vector3 GetPlayerSpawnLocation()
    {
        return playerSpawnLocation;
    }

    public Color diasColor;

    public void SetMaterial(Material mat, bool useColor, Color col)
    {
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();

        for(int i = 0; i < renderers.Length; ++i)
        {
            // Text meshes are skipped so they keep their font material.
            if(renderers[i].GetComponent<TextMesh>() != null)
            {
                continue;
            }

            // sharedMaterial is the material asset itself, so the colour set below also changes
            // every other renderer that uses that material.
            renderers[i].sharedMaterial = mat;
            if(useColor)
            {
                renderers[i].sharedMaterial.color = col;
            }
        }
    }

    public void SetCardType(rwSlapCard next, int dir = 1)
    {
        nextCard = next;
        // Assigning the card already shown starts no flip.
        if(nextCard != currentCard)
        {
            currentCard = nextCard;
            if(dir == 1)
            {
                flipStatus = FlipType.OUT_LEFT;
            }
            else
            {
                flipStatus = FlipType.OUT_RIGHT;
            }
        }
    }

    public void SetCardPlayed(string cardName)
    {
        // The label spawns at the card sprite's pose and takes the colour last given to SetColor.
        GameObject cardDisplay = rwStaticLoading.InstantiateInPool(rwPoolType.CARDS, cardPlayedPrefab, cardType.transform.position, cardType.transform.rotation);
        rwCardNameDisplay cardDisplayComp = cardDisplay.GetComponent<rwCardNameDisplay>();
        cardDisplayComp.SetTextAndColor(cardName, diasColor);
    }

    public void SetPlayerID(int idx)
    {
    }

    public void SetPlayerCardCount(int count)
    {
        lastCardCount = count;
        // Comparing the formatted text means the blink fires only when the displayed number
        // actually changes.
        if (cardCount.text != string.Format("{0}", count))
        {
            cardBlink.Blink();
        }

        cardCount.text = string.Format("{0}", count);
    }

    public void SetColor(Color color)
    {
        diasColor = color;
        cardCount.color = color;
    }

    // Update is called once per frame
    void Update () 
    {
        // Rotation moves flipSpeed degrees per frame, not per second: with flipSpeed 1 each half
        // of a flip takes 90 frames, so the frame rate sets the flip time.
        switch(flipStatus)
        {
            case FlipType.OUT_LEFT:
                cardType.transform.Rotate(new Vector3(0f, flipSpeed, 0));
                // At 270 the sprite is edge-on. It jumps to the other edge-on angle, 90, showing
                // the new face, and the in phase turns it from 90 up to the resting 180.
                if(cardType.transform.localRotation.eulerAngles.y >= 270f)
                {
                    flipStatus = FlipType.IN_LEFT;

                    Quaternion newRot = cardType.transform.localRotation;
                    newRot.eulerAngles = new Vector3(0f, 90f, 0f);

                    if(currentCard)
                    {
                        cardType.GetComponent<SpriteRenderer>().sprite = currentCard.cardBack;
                    }
                    else
                    {
                        cardType.GetComponent<SpriteRenderer>().sprite = null;
                    }
                    cardType.transform.localRotation = newRot;
                }
                break;
            case FlipType.IN_LEFT:
                cardType.transform.Rotate(new Vector3(0f, flipSpeed, 0));
                if(cardType.transform.localRotation.eulerAngles.y >= 180f)
                {
                    // Snapping to exactly 180 removes the overshoot of the last step.
                    Quaternion newRot = cardType.transform.localRotation;
                    newRot.eulerAngles = new Vector3(0f, 180f, 0f);
                    cardType.transform.localRotation = newRot;

                    flipStatus = FlipType.IDLE;
                    // nextCard is cleared, while currentCard keeps the shown card for the next
                    // comparison.
                    nextCard = null;
                }
                break;
            case FlipType.OUT_RIGHT:
                // The right flip mirrors the left: down from 180 to 90, a jump to 270 with the
                // sprite swap, then down to 180.
                cardType.transform.Rotate(new Vector3(0f, -flipSpeed, 0));
                if(cardType.transform.localRotation.eulerAngles.y <= 90f)
                {
                    flipStatus = FlipType.IN_RIGHT;

                    Quaternion newRot = cardType.transform.localRotation;
                    newRot.eulerAngles = new Vector3(0f, 270f, 0f);

                    if(currentCard)
                    {
                        cardType.GetComponent<SpriteRenderer>().sprite = currentCard.cardBack;
                    }
                    else
                    {
                        cardType.GetComponent<SpriteRenderer>().sprite = null;
                    }
                    cardType.transform.localRotation = newRot;
                }
                break;
            case FlipType.IN_RIGHT:
                cardType.transform.Rotate(new Vector3(0f, -flipSpeed, 0));
                if(cardType.transform.localRotation.eulerAngles.y <= 180f)
                {
                    Quaternion newRot = cardType.transform.localRotation;
                    newRot.eulerAngles = new Vector3(0f, 180f, 0f);
                    cardType.transform.localRotation = newRot;

                    flipStatus = FlipType.IDLE;
                    nextCard = null;
                }
                break;
		}
	}
}
