/*
 * Shows a team's score as a three-digit number on a sprite box, fires an animator trigger on
 * updates and on winning changes, and spawns a popup with the signed gain or loss. It stays hidden
 * until it has a team; SetOwningTeam shows it and takes the team's sprite. SetTextAnchor can also
 * move the number text to the left, centre or right.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class rwTickerUIScoreIndicator : rwScoreIndicator
{
    public RectTransform textTransform;
    public Text UIText;
    public Image UIBackImage;

    public GameObject ScoreChangePrefab;

    public Color ScoreDecreaseColor;

    public Animator scoreAnimation;
    public string animationTrigger;
    public string winningBool;

    public bool useTextAnchorPositions = false;

    /// <summary>
    /// Last score shown, starting at 0, so the first nonzero score pops up as a gain of the whole
    /// score.
    /// </summary>
    private int lastScore;

    protected override void OnStart()
    {
        base.OnStart();

        if(!hasTeam)
            gameObject.SetActive(false);
    }

    public override void SetOwningTeam(rwTeam newTeam)
    {
        base.SetOwningTeam(newTeam);
        UIBackImage.sprite = newTeam.GetScoreUISprite();

        // Without a team sprite, the box and number are hidden, though the object stays active.
        if(UIBackImage.sprite == null)
        {
            UIBackImage.enabled = false;
            UIText.enabled = false;
        }

        if(hasTeam)
            gameObject.SetActive(true);
    }
    public override void SetWinning(bool tf)
    {
        // The trigger fires only when the winning state flips, and the bool is stored either way.
        if (scoreAnimation.GetBool(winningBool) != tf)
        {
            scoreAnimation.SetTrigger(animationTrigger);
        }

        scoreAnimation.SetBool(winningBool, tf);
    }

    public override void SetScore(int inScore)
    {
        int diff = inScore - lastScore;
        // Three-digit padding: 7 shows as 007, and 1234 stays 1234.
        UIText.text = inScore.ToString("000");
        // This trigger fires on every call, even when the score is unchanged.
        scoreAnimation.SetTrigger(animationTrigger);
        if(inScore != lastScore)
        {
            base.SetScore(inScore);
            lastScore = inScore;

            GameObject newScoreChange = GameObject.Instantiate(ScoreChangePrefab);
            newScoreChange.transform.SetParent(transform);
            Text parentText = newScoreChange.GetComponent<Text>();
            // GetComponentsInChildren lists the popup's own Text first, so index 1 is the first
            // Text beneath it, and the prefab must have both.
            Text textComp = newScoreChange.GetComponentsInChildren<Text>()[1];

            if(textComp)
            {
                Image rect = GetComponent<Image>();
                parentText.rectTransform.anchoredPosition = rect.rectTransform.anchoredPosition;
                parentText.text = string.Empty;
                textComp.text = string.Empty;

                // Only gains get a plus sign and the team's first colour, so diff 3 shows +3; a
                // loss keeps the minus from diff.ToString, so diff -2 shows -2 in
                // ScoreDecreaseColor.
                if(diff > 0)
                {
                    parentText.text = "+";
                    textComp.text = "+";
                    textComp.color = owningTeam.GetTeamColor(0);
                }
                else
                {
                    textComp.color = ScoreDecreaseColor;
                }

                textComp.text += diff.ToString();
                parentText.text += diff.ToString();
            }
        }
    }

    public override void SetUIAnchor(Vector2 position)
    {
        Image image = GetComponent<Image>();
        // Sets the pivot rather than the anchors and resets the scale to one.
        image.rectTransform.pivot = position;
        image.rectTransform.localScale = Vector3.one;
    }

    public IEnumerator ResetTriggerCo()
    {
        yield return new WaitForSeconds(0.2f);
        scoreAnimation.SetBool(animationTrigger, false);
    }

    public override void SetPositionFromNormalized(Vector3 position)
    {
        base.SetPositionFromNormalized(position);
    }

    public override void SetTextAnchor(rwScoreTextAnchor anchorPos)
    {
        base.SetTextAnchor(anchorPos);

        if(!useTextAnchorPositions)
            return;

        Vector2 min = Vector2.zero;
        Vector2 max = Vector2.zero;

        // Anchors always stretch the full height; only x changes.
        min.y = 0f;
        max.y = 1f;

        if(textAnchor == rwScoreTextAnchor.MID)
        {
            min.x = 0.5f;
            max.x = 0.5f;
        }
        else
        {
            min.x = max.x = textAnchor == rwScoreTextAnchor.LEFT ? 0f : 1f;
        }

        Debug.LogFormat("Setting {0} anchors to {1}{2}", this.name, min.ToString(), max.ToString());
        
        // The factor (1 - 2 * min.x) is 1 for LEFT, 0 for MID and -1 for RIGHT, so a text 100 wide
        // is placed at x 75, 0 or -75.
        textTransform.localPosition = new Vector3((textTransform.rect.width - textTransform.rect.width * 0.25f) * (1.0f - (2.0f * min.x)), textTransform.localPosition.y, textTransform.localPosition.z);
        textTransform.anchorMin = min;
        textTransform.anchorMax = max;

        Debug.LogFormat("Set text position to {0}", textTransform.localPosition);
    }


}
