/*
 * Base for one team's score display: it stores the score, the owning team and a text anchor, and
 * leaves the visual work to subclasses through the virtual setters.
 */
using UnityEngine;

public class rwScoreIndicator : rwUIBase 
{
    [Tooltip("Higher priority means we get picked firsties lol rawr xD")]
    public int priority = 0;

    protected int score = 0;

    protected rwTeam owningTeam;
    /// <summary>
    /// Tracks whether owningTeam is set; TeamID reports -1 when it is not, which the score bar
    /// treats as an unclaimed indicator.
    /// </summary>
    protected bool hasTeam = false;
    public int TeamID
    {
        get
        {
            if(hasTeam)
            {
                return owningTeam.TeamId;
            }
            else
            {
                return -1;
            }
        }
    }

    protected Vector3 scorePosition;
    protected rwScoreTextAnchor textAnchor;

    public virtual void SetScore(int newScore)
    {
        score = newScore;
    }

    public virtual void SetOwningTeam(rwTeam newTeam)
    {
        owningTeam = newTeam;
        hasTeam = owningTeam != null;
    }

    public virtual void SetWinning(bool tf)
    {
        Debug.Log("rwScoreIndicator: Unimplemented");
    }
    /// <summary>
    /// Does nothing at this level; subclasses override it to place themselves.
    /// </summary>
    public virtual void SetUIAnchor(Vector2 position)
    {

    }

    public virtual void SetTextAnchor(rwScoreTextAnchor anchorPos)
    {
        textAnchor = anchorPos;
    }
}
