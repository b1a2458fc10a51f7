/*
 * Updates the player's surface normal from all contacts on enter, stay and leave, and stores the
 * surface's data only while the player isn't touching the ground.
 */
using UnityEngine;

public class rwPlayerVSurfaceRule : rwRuleTemplate<rwPlayer, rwSurface>
{
    void OnCollision(rwPlayer p, rwSurface s, Collision col)
    {
        Vector3 normalAvg = Vector3.zero;
        // The normals are summed, not averaged or normalized: two contacts with normal (0, 1, 0)
        // give (0, 2, 0), and no contacts leave zero.
        for (int i = 0; i < col.contacts.Length; ++i)
        {
            normalAvg += col.contacts[i].normal;
        }

        p.SetPlayerSurfaceNormal(normalAvg);
        if (p.IsTouchingGround() == false)
        {
            p.SetPlayerSurfaceData(s);
        }    
    }

    public override void InteractCollisionLeave(rwPlayer player, rwSurface surface, Collision col)
    {
        OnCollision(player, surface, col);
    }

    public override void InteractCollisionEnter(rwPlayer player, rwSurface surface, Collision col)
    {
        OnCollision(player, surface, col);
    }

    public override void InteractCollisionStay(rwPlayer player, rwSurface surface, Collision col)
	{
        OnCollision(player, surface, col);
    }
}
