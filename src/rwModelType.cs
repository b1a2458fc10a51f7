/*
 * Describes one robot model: the fractions by which it changes the player's base stats (a delta
 * of 0.1 adds 10%), how far its avatar sits from the spawn point, and the actions it can perform.
 * Once the model is parented under a player, the first Update gives each action that player and
 * registers it on the player's board, after every action's own Start has set its name. SetMaterial
 * tints the model with its team colour when the team uses colours.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwModelType : MonoBehaviour
{
    public float deltaSpeed;
    public float deltaMaxSpeed;
    public float deltaMoveSpeed;
    public float deltaMass;
    public float deltaKickForce;
    public float deltaPlayerVerticalKick;
    public float deltaBallVerticalKick;
    public float deltaHealth;
    public Vector3 deltaSpawnOffset;

    public List<rwPlayerAction> actions = new List<rwPlayerAction>();

    [Tooltip("Renderers tinted with the team colour; all child renderers when empty")]
    public List<Renderer> teamColorRenderers = new List<Renderer>();
    public int teamColorMaterialIndex = 0;

    private rwPlayer registeredPlayer;

    void Update()
    {
        if (registeredPlayer == null)
        {
            RegisterActions();
        }
    }

    private void RegisterActions()
    {
        rwPlayer player = GetComponentInParent<rwPlayer>();
        if (player == null || player.board == null)
        {
            return;
        }

        registeredPlayer = player;
        for (int i = 0; i < actions.Count; ++i)
        {
            if (actions[i] != null)
            {
                actions[i].SetPlayer(player);
                actions[i].Register();
            }
        }
    }

    public void SetMaterial(rwTeam team, bool useColor, Color color)
    {
        if (!useColor)
        {
            return;
        }

        Renderer[] renderers = teamColorRenderers.Count > 0 ? teamColorRenderers.ToArray() : GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            if (renderers[i] == null)
            {
                continue;
            }
            Material[] mats = renderers[i].materials;
            if (teamColorMaterialIndex < mats.Length)
            {
                mats[teamColorMaterialIndex].color = color;
                renderers[i].materials = mats;
            }
        }
    }
}
