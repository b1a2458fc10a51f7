/*
 * Turns a player binding's move and aim directions into Move and Aim calls on a player, and each
 * rule changes the input in its own way: passing it through, snapping it to diagonals, setting the
 * speed cap to zero, pushing idle input forward, or reversing it. Three rules also add a named
 * visual attachment to each current persistent player in BeginRule and remove the same name in
 * EndRule, so those two calls must pair up. Where aim is forwarded, Aim is skipped when the aim
 * direction has no x or z part. The reverse rule also has a time limit of 15, advanced each frame
 * with rwGameTime.DeltaTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwPlayerBindingRule : rwRuleTemplate<rwPlayerBinding, rwPlayer>
{
    public override void Interact( rwPlayerBinding from, rwPlayer to )
    {
        to.Move(from.GetMoveDir, to.ShouldDoTurnLimiting);
        // Only x and z are checked, so an aim direction that is zero on the ground plane sends no
        // Aim call at all, whatever its y.
        if (from.GetAimDir.x != 0 || from.GetAimDir.z != 0)
        {
            to.Aim(from.GetAimDir);
        }
    }
}

public class rwPlayerDiagonalsOnlyBindingRule : rwRuleTemplate<rwPlayerBinding, rwPlayer>
{
    public override void BeginRule()
    {
        base.BeginRule();

        List<rwPlayerPersistance> players = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        for (int i = 0; i < players.Count; ++i)
        {
            players[i].AddVisualAttachement("SXSW");
        }
    }

    public override void EndRule()
    {
        base.EndRule();

        List<rwPlayerPersistance> players = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        for (int i = 0; i < players.Count; ++i)
        {
            players[i].RemoveVisualAttachement("SXSW");
        }
    }

    public override void Interact(rwPlayerBinding from, rwPlayer to)
    {
        Vector3 newDir = from.GetMoveDir;

        // Each ground axis is snapped to -1, 0 or 1 by its sign; y is left as read.
        if (newDir.x > 0)
        {
            newDir.x = 1;
        }
        else if(newDir.x < 0)
        {
            newDir.x = -1;
        }

        if (newDir.z > 0)
        {
            newDir.z = 1;
        }
        else if(newDir.z < 0)
        {
            newDir.z = -1;
        }

        // If either axis snapped to 0 the input is not diagonal, so it becomes zero; straight up,
        // down, left or right input therefore gives no movement.
        if (newDir.x == 0 || newDir.z == 0)
        {
            newDir = Vector3.zero;
        }

        // Restores the stick's strength: input (0.3, 0, 0.4) of length 0.5 snaps to (1, 0, 1),
        // normalizes to about (0.707, 0, 0.707) and scales to about (0.354, 0, 0.354).
        newDir = (newDir.normalized) * from.GetMoveDir.magnitude;

        to.Move(newDir, false);

        if (from.GetAimDir.x != 0 || from.GetAimDir.z != 0)
        {
            to.Aim(from.GetAimDir);
        }
    }
}

public class rwPlayerEOMBindingRule : rwRuleTemplate<rwPlayerBinding, rwPlayer>
{
    public override void Interact(rwPlayerBinding from, rwPlayer to)
    {
        // The temporary max speed is set to 0 on every Interact, before the unchanged input goes
        // to Move without turn limiting; aim is never forwarded here.
        to.SetPlayerTempMaxSpeed(0);
        to.Move(from.GetMoveDir, false);
    }
}

public class rwPlayerOmnibusBindingRule : rwRuleTemplate<rwPlayerBinding, rwPlayer>
{
    public override void BeginRule()
    {
        base.BeginRule();

        List<rwPlayerPersistance> players = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        for (int i = 0; i < players.Count; ++i)
        {
            players[i].AddVisualAttachement("Omnibus");
        }
    }

    public override void EndRule()
    {
        base.EndRule();

        List<rwPlayerPersistance> players = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        for (int i = 0; i < players.Count; ++i)
        {
            players[i].RemoveVisualAttachement("Omnibus");
        }
    }

    public override void Interact(rwPlayerBinding from, rwPlayer to)
    {
        Vector3 newDir = from.GetMoveDir;

        // Input of length 0.2 or less counts as idle: the avatar's forward is added and the sum
        // normalized, so zero input becomes exactly forward and weak input leans mostly forward.
        if (newDir.magnitude <= 0.2f)
        {
            newDir += to.avatar.transform.forward;
            newDir.Normalize();
        }
        to.Move(newDir, true);
    }
}

public class rwReversePlayerBindingRule : rwRuleTemplate<rwPlayerBinding, rwPlayer>
{    
    public override void BeginRule()
    {
        base.BeginRule();

        List<rwPlayerPersistance> players = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        for (int i = 0; i < players.Count; ++i)
        {
            players[i].AddVisualAttachement("Opposite");
        }
    }

    public override void EndRule()
    {
        base.EndRule();

        List<rwPlayerPersistance> players = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        for (int i = 0; i < players.Count; ++i)
        {
            players[i].RemoveVisualAttachement("Opposite");
        }
    }

    /// <summary>
    /// Start sets the limit to 15, and Update passes game delta time to UpdateTimeLimits on every
    /// frame.
    /// </summary>
    void Start()
    {
        timeLimit = 15;
    }

    void Update()
    {
        UpdateTimeLimits(rwGameTime.DeltaTime);
    }

    public override void Interact(rwPlayerBinding from, rwPlayer to)
    {
        // Only non-AI bindings are reversed: their move direction is negated, while rwPlayerAI
        // bindings move as given. Aim is never reversed.
        if (!(from is rwPlayerAI))
        {
            to.Move(from.GetMoveDir * -1, to.ShouldDoTurnLimiting);
            if (from.GetAimDir.x != 0 || from.GetAimDir.z != 0)
            {
                to.Aim(from.GetAimDir);
            }
        }
        else
        {
            to.Move(from.GetMoveDir, to.ShouldDoTurnLimiting);
            if (from.GetAimDir.x != 0 || from.GetAimDir.z != 0)
            {
                to.Aim(from.GetAimDir);
            }
        }
    }
}
