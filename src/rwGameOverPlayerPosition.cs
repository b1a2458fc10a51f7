/*
 * Moves or respawns players into end-of-match positions that are staggered behind this marker by
 * place, and can attach an accolade display to them. SetPlayer binds a persistence record and
 * restricts its input to the end-of-match set. If that record has no live player, the next Update
 * spawns one once. Call SetPlayerAccolade before that spawn so the display exists and Spawn can
 * hand it the new player.
 */
using UnityEngine;

public class rwGameOverPlayerPosition : rwSpawnPoint
{
    private int place;

    private rwPlayerPersistance playerPersitance;
    private rwAccolade awardedAccolade;
    public GameObject accoladeDisplayObj;
    private rwAccoladeDisplay accoladeDisplay;

    /// <summary>
    /// Set after the single spawn this position performs, so Update never spawns twice for one
    /// assignment.
    /// </summary>
    private bool hasActivatedSpawn;
    private float timeHasPlayer;

    public Vector3 loserPushBackVector = Vector3.back;
    public float loserPushBackAmt = 2f; //in meters
    
    public int accoladeCanvasDispSegment;

    public float inputActivationDelay = 0.5f;

    private void Update()
    {
        UpdateFunc();
    }

    /// <summary>
    /// Accumulates time only after this position has spawned its player. It spawns once, at the
    /// first frame where a player is assigned but has no live character.
    /// </summary>
    public override void UpdateFunc()
    {
        if(hasActivatedSpawn && playerPersitance != null)
        {
            timeHasPlayer += Time.deltaTime;
        }
        if (!hasActivatedSpawn && playerPersitance != null && !playerPersitance.HasCurrentPlayer)
        {
            Spawn();
            hasActivatedSpawn = true;
        }
    }

    protected override GameObject Spawn()
    {
        Debug.LogFormat("Game over: Spawning player {0} at {1}", playerPersitance.PlayerID, name);
        // The match state is cleared and the binding rule activated before the player is built, so
        // the new player enters the end-of-match rule set.
        playerPersitance.WipeBoardAndRules();
        playerPersitance.ruleMaster.SetActivateTemplate("rwPlayerEOMBindingRule", 0f); //to remove players firewalls
        // Offset is the pushback vector turned by this marker's rotation, scaled by current place
        // times loserPushBackAmt. With place 3 and 2 m the player stands 6 m back.
        GameObject newPlayer = rwStaticLoading.InstantiateInPool(rwPoolType.PLAYERS, playerPersitance.playerGameObjectPrefab, transform.position + transform.rotation * loserPushBackVector * (playerPersitance.GetCurrentPlace() * loserPushBackAmt), transform.rotation, null);
        rwPlayer player = newPlayer.GetComponent<rwPlayer>();
        player.SetPersistance(playerPersitance);
        player.SetSpawnLookAt(transform.position + transform.forward);
        player.OnSpawn();
        player.DisableUIComponent();

        rwGameMode.Instance.SetUpPlayerIndicator(player, true);

        if (accoladeDisplay)
        {
            accoladeDisplay.SetPlayer(player, accoladeCanvasDispSegment);
        }

        return newPlayer;
    }

    public bool IsEmpty()
    {
        return playerPersitance == null;
    }

    public void SetPlayer(rwPlayerPersistance persitance, int place)
    {
        this.place = place;
        timeHasPlayer = 0;
        playerPersitance = persitance;

        playerPersitance.SetInputRestrictions(rwInputRestrictions.END_OF_MATCH);

        if (playerPersitance.HasCurrentPlayer)
        {
            Debug.Log("Game over: Placing existing player");
            // Same staggering as Spawn, but it uses the place passed here. For example, place 1
            // with 2 m moves the player 2 m along the rotated pushback vector.
            playerPersitance.CurrentPlayer.transform.position = transform.position + (transform.rotation * loserPushBackVector) * (place * loserPushBackAmt);
            playerPersitance.CurrentPlayer.transform.rotation = transform.rotation;
        }
    }

    public void SetPlayerAccolade(rwAccolade accolade)
    {
        awardedAccolade = accolade;
        if(accoladeDisplayObj)
        {
            // A fresh display instance is made per call, and the new display replaces any earlier
            // one.
            GameObject accoladeObj = GameObject.Instantiate(accoladeDisplayObj);
            accoladeDisplay = accoladeObj.GetComponent<rwAccoladeDisplay>();
            accoladeDisplay.SetAccolade(accolade);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 1, 0, 0.5F);
        Gizmos.DrawCube(transform.position, new Vector3(1, 1, 1));
        // This line uses the unrotated vector, while the spheres below mark the rotated offsets
        // for places 1 to 3.
        Gizmos.DrawLine(transform.position, transform.position + loserPushBackVector * loserPushBackAmt * 3);
        for (int i = 1; i < 4; i++)
        {
            Gizmos.color = new Color(0, 0, 1, 0.5F);
            Gizmos.DrawSphere(transform.position + transform.rotation * loserPushBackVector * loserPushBackAmt * i, 1);
        }
    }
}
