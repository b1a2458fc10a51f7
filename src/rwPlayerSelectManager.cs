/*
 * Runs the player-select screen as an input layer. Each controller the layer accepts gets a slot
 * prefab instance; slots are kept sorted and laid out in one or two rows, sized from the canvas's
 * scaled resolution. Every frame ProcessInput passes each controller's actions to its slot and
 * counts the joined players. While every joined player is ready, a countdown runs; any joined
 * player who is not ready resets it. At zero the slots' in-game flags are written, and then either
 * the prepared game launches or nextScene loads. Slots call back into this manager for uniqueness
 * and team-balance checks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class rwPlayerSelectManager : rwUIInputLayer
{
    public GameObject playerSlotPrefab;
    public rwUIDropText noControllersWarning;
    public Transform playerSelectCamRoot;

    /// <summary>
    /// Kept sorted by rwSlotSorter after every add, so list order, not controller ID, decides
    /// on-screen placement.
    /// </summary>
    public List<rwPlayerSlot> playerSlots = new List<rwPlayerSlot>();
    public float timerCountDownMax = 5.0f;

    /// <summary>
    /// Counts down in seconds only while all joined players are ready; ResetTimer puts it back to
    /// timerCountDownMax plus half a second.
    /// </summary>
    public float timerCountDownCurrent;

    public rwUIElement timerCountDown;

    public string nextScene;
    public rwLoadScene nextLoadScene;

    /// <summary>
    /// Fetched lazily by GetResolutionAdjust from the parent canvas; GetSlotWidth reads it
    /// directly, so it must already be set when that runs.
    /// </summary>
    private rwAutoResolutionAdjust resolutionAdjust;

    // allow players to join as the same character/team
    public bool allowDuplicates;

    /// <summary>
    /// Lower bound for MaxPerRow; with the default of 2, one or two slots always share a single
    /// row.
    /// </summary>
    public int minPerRow = 2;

    void Start()
    {
        OnStart();

        if (parentCanvas == null)
        {
            // Falls back to a Canvas on the direct parent when none was assigned;
            // GetResolutionAdjust later reads its rwAutoResolutionAdjust.
            parentCanvas = transform.parent.gameObject.GetComponent<Canvas>();
        }

        // Starts with an empty, hidden countdown so the first tick counts as a text change and
        // plays its cue.
        ResetTimer();
        selfRectTransform = GetComponent<RectTransform>();

        if(startActive)
        {
            ActivateAndAttach();
        }
    }

    void GetResolutionAdjust()
    {
        // Looked up and registered only once, so ScaleChanged is not subscribed twice however
        // often AddPrompt or RepositionPrompts runs.
        if (resolutionAdjust == null)
        {
            resolutionAdjust = parentCanvas.GetComponent<rwAutoResolutionAdjust>();
            resolutionAdjust.RegisterManagerScaleChangedCallback(this);
        }
    }

    /// <summary>
    /// Invoked through the callback registered in GetResolutionAdjust when the canvas scale
    /// changes, so slots re-slide to fit the new width.
    /// </summary>
    public void ScaleChanged()
    {
        RepositionPrompts();
    }

    protected int MinPerRow()
    {
        return minPerRow;
    }

    /// <summary>
    /// Never returns less than half the slot count rounded up, so RepositionPrompts needs at most
    /// two rows. With 5 slots, ceil(2.5)=3 and 5-3=2 leftover, so 3 per row (3 over 2). With 3
    /// slots, ceil(1.5)=2 and only 1 is left over, so all 3 share one row. With 1 or 2 slots, ceil
    /// gives 1, which is below minPerRow, so minPerRow is returned.
    /// </summary>
    protected int MaxPerRow()
    {
        int maxPerRow = minPerRow;
        int checkInt = Mathf.CeilToInt(playerSlots.Count/2.0f);
        if (checkInt >= minPerRow)
        {
            if (playerSlots.Count - checkInt <= 1)
            {
                maxPerRow = playerSlots.Count;
            }
            else
            {
                maxPerRow = checkInt;
            }
        }
        
        return maxPerRow;
    }

    protected void SetNoControllersWarningActive(bool tf)
    {
        noControllersWarning.SetTextActive(tf);
        if (tf)
        {
            // A rwRandomString must sit on the same object as the warning; each time the warning
            // shows, it picks a new text.
            rwRandomString randomString = noControllersWarning.GetComponent<rwRandomString>();
            randomString.SetRandomText();
        }
    }

    void OnDestroy()
    {
        // Registration only happened if GetResolutionAdjust ran, so unregistration is guarded the
        // same way.
        if (resolutionAdjust != null)
        {
            resolutionAdjust.RemoveManagerScaleChangedCallback(this);
        }
        rwInputController.Instance.RemoveLayer(this);
    }

    void ResetTimer()
    {
        // The extra half second makes the rounded display start at the full value: 5.5 minus one
        // frame's delta rounds to 5.
        timerCountDownCurrent = timerCountDownMax + 0.5f;
        timerCountDown.text = string.Empty;
        SetTimerActive(false);
    }

    void Update()
    {
        ProcessInput();
    }

    /// <summary>
    /// Reports no layer-level navigation; each slot interprets its own stick and buttons in
    /// ProcessInput.
    /// </summary>
    protected override bool CheckNavigation(rwPlayerActions action)
    {
        return false;
    }

    /// <summary>
    /// Backout succeeds only when NotifyBackoutPressed found no joined slot; otherwise the denied
    /// cue plays and the layer stays.
    /// </summary>
    protected override bool BackoutPressed()
    {
        NotifyBackoutPressed();
        if (!bWantsBackout)
        {
            rwAudioMaster.PlayClip(rwCueName.MENU_DENIED);
        }

        return bWantsBackout;
    }

    protected override bool NotifyPressed()
    {
        return false;
    }

    protected void SetTimerActive(bool bIsActive)
    {
        if (!timerCountDown)
        {
            Debug.LogErrorFormat("Player Select: No Timer to set active / deactivate");
        }

        if (bIsActive)
        {
            if (!timerCountDown.gameObject.activeSelf)
            {
                timerCountDown.gameObject.SetActive(bIsActive);
            }

            timerCountDown.SetIsActive(bIsActive);
        }
        else
        {
            // SetActive false for the Countdown element will trigger an abort before we can perform its decay
            // hiding behavior
            timerCountDown.SetIsActive(bIsActive);
        }
        
    }

    /// <summary>
    /// Runs just before leaving the screen. It gives each slot one more input pass, with actions
    /// indexed by list position rather than by controller ID, and marks joined, ready slots as in
    /// game in persistence.
    /// </summary>
    void SetAllReady()
    {
        for (int i = 0; i < playerSlots.Count; ++i)
        {
            playerSlots[i].CheckInput(actions[i]);
            if (playerSlots[i].IsInGame())
            {
                if (!playerSlots[i].IsInGame())
                {
                    playerSlots[i].SetAvailable(false);
                }
                else if (playerSlots[i].IsReady())
                {
                    playerSlots[i].SetAvailable(true);
                }
            }
        }
    }

    public override void ProcessInput()
    {
        if (CanReceive())
        {
            base.ProcessInput();
            // Starts true only when slots exist; any joined slot that is not ready clears it for
            // the rest of the frame.
            bool allReady = (playerSlots.Count > 0);
            int numActive = 0;

            for (int i = 0; i < playerSlots.Count; ++i)
            {
                // Actions are looked up by each slot's controller ID, because the list is sorted
                // and its index need not match the layer's action order.
                playerSlots[i].CheckInput(GetActionsByID(playerSlots[i].playerControllerID));
                if (playerSlots[i].IsInGame())
                {
                    ++numActive;

                    if (!playerSlots[i].IsReady())
                    {
                        // allReady is still true only for the first unready slot this frame. The
                        // timer sits at or below one second only during a running countdown,
                        // because any earlier unready frame would have reset it. So this unlocks
                        // when someone backs out of ready in the last second with more than one
                        // slot present.
                        if (allReady && timerCountDownCurrent <= 1.0f && playerSlots.Count > 1)
                        {
                            rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_HOLUP);
                        }

                        allReady = false;
                        ResetTimer();
                        // Unjoined and unready slots are written as not in game every frame, so
                        // persistence mirrors the current screen state.
                        playerSlots[i].SetAvailable(false);

                    }
                    else
                    {
                        playerSlots[i].SetAvailable(true);
                    }
                }
                else
                {
                    playerSlots[i].SetAvailable(false);
                }
            }

            // numActive > 0 keeps the countdown from running when slots exist but nobody has
            // joined.
            if (allReady && numActive > 0)
            {
                SetTimerActive(true);
                timerCountDownCurrent -= Time.deltaTime;
                // The display changes only when the rounded second changes, so Notify and the
                // countdown cue fire about once per second rather than every frame.
                string newText = Mathf.RoundToInt(timerCountDownCurrent).ToString();

                if (newText != timerCountDown.text)
                {
                    timerCountDown.Notify();
                    timerCountDown.text = newText;
                    rwAudioMaster.PlayClip(rwCueName.COUNTDOWN);
                }
                
                
                // The timer is not reset here, so this branch stays reachable on the following
                // frames while input is still received.
                if (timerCountDownCurrent <= 0.0f)
                {

                    // A game already prepared in the persistent game manager takes priority over
                    // loading nextScene.
                    if (rwPersistantGameManager.Instance.IsGameReady())
                    {
                        SetAllReady();
                        rwPersistantGameManager.Instance.LaunchReadyGame();
                    }
                    else
                    {
                        SetAllReady();
                        rwLoadingScreen.LoadScene(nextScene);
                    }

                }
            }
            else
            {
                SetTimerActive(false);
            }

        }
    }

    public override void InitLayer(List<rwInputDevice> currentInputs)
    {
        base.InitLayer(currentInputs);
        Debug.Log("Player select input layer init");

        // Creates one prompt for each controller that joined the layer before it was initialised;
        // later ones come through DeviceAdded.
        for (int i = 0; i < actions.Count; ++i)
        {
            AddPrompt(actions[i].ID);
        }

        if (actions.Count == 0)
        {
            SetNoControllersWarningActive(true);
        }
        else
        {
            SetNoControllersWarningActive(false);
        }
    }

    /// <summary>
    /// Divides the scaled canvas width evenly among the columns of one row, capped by the slot
    /// count. For a 1920-wide canvas with 3 slots and rowCount 3, each column is 640.
    /// </summary>
    public float GetSlotWidth(int rowCount)
    {
        var resolutionScalar = resolutionAdjust.GetCurrentScalarResolution();

        var currentWidth = resolutionScalar.x;

        int numCols = Mathf.Min(playerSlots.Count, rowCount);

        float widthSegment = currentWidth / ((float)numCols);

        return widthSegment;
    }
    /// <summary>
    /// Sets bWantsBackout only when no slot has joined; this method never clears it.
    /// </summary>
    public void NotifyBackoutPressed()
    {
        bool bAllowBackout = true;
        for (int i = 0; i < playerSlots.Count; ++i)
        {
            if (playerSlots[i].IsInGame())
            {
                bAllowBackout = false;
            }
        }
        if (bAllowBackout)
        {
            bWantsBackout = true;
        }
    }

    public int GetNumPlayersInGame()
    {
        int numPlayersInGame = 0;
        for (int i = 0; i < playerSlots.Count; ++i)
        {
            if (playerSlots[i].IsInGame())
            {
                ++numPlayersInGame;
            }
        }

        return numPlayersInGame;
    }

    public void AddPrompt(int id)
    {
        for (int i = 0; i < playerSlots.Count; ++i)
        {
            if (playerSlots[i].playerControllerID == id)
            {
                Debug.LogWarningFormat("Attempting to add a player prompt we already have (id:{0}", id);
                return;
            }
        }

        // The prefab must carry an rwPlayerSlot on its root.
        GameObject prompt = GameObject.Instantiate(playerSlotPrefab);
        prompt.name = string.Format("Player{0}_Select", id);
        rwPlayerSlot playerSlot = prompt.GetComponent<rwPlayerSlot>();

        GetResolutionAdjust();

        // position outside the screen immediately
        playerSlot.SetPositionImmediate(new Vector2(0, -resolutionAdjust.GetCurrentScalarResolution().y * 0.5f));

        playerSlot.playerControllerID = id;
        playerSlot.selectManager = this;

        playerSlot.gameObject.transform.SetParent(transform,false);

        rwRoboPicker robo = playerSlot.GetComponentInChildren<rwRoboPicker>();
        if(robo != null)
        {
            // Each controller's robot preview gets its own spot 20 units apart along the camera
            // root's right axis, matching the per-ID spacing of the slot's preview camera.
            robo.rootLoc = playerSelectCamRoot.position + Vector3.right * ((float)id) * 20.0f;
        }
        playerSlots.Add(playerSlot);

        playerSlots.Sort(new rwSlotSorter());

        // we have a new prompt so we need to reset positions
        RepositionPrompts();

        if (playerSlots.Count > 0)
        {
            SetNoControllersWarningActive(false);
        }

    }

    /// <summary>
    /// Counts joined players per team index. The team picker's CurrentPickIndex must be below the
    /// mode's maximum team count, since it indexes teamCounts directly. Strict mode demands
    /// balanced counts and, once there are at least as many players as teams, every team filled.
    /// Example: 2 teams and 2 joined players both on team 0 give counts [2,0], one non-empty team,
    /// and hasLessTeamsThanMax true, so strict returns false and slot offsetting moves one player
    /// over. Non-strict only checks that at least the minimum number of teams is in use.
    /// </summary>
    public bool TeamsAreBalanced(bool isStrict = false)
    {
        int maxTeams = rwPersistanceManager.Instance.GetGameManager().GetGameModeMaxTeams();
        int minTeams = rwPersistanceManager.Instance.GetGameManager().GetGameModeMinTeams();
        List<int> teamCounts = new List<int>();
        

        // gather the number of teams we need to test
        // preallocate 0's for each team
        for (int i = 0; i < maxTeams; ++i)
        {
            teamCounts.Add(0);
        }

        // now gather the number of occurences of each team
        for (int i = 0; i < playerSlots.Count; ++i)
        {
            rwPicker teamPicker = playerSlots[i].GetPickerByType(rwPickerType.TEAM);
            if (teamPicker && playerSlots[i].IsInGame())
            {
                ++teamCounts[teamPicker.CurrentPickIndex];
            }
        }
        // now we can determine the amount inbalance
        int maxInbalance = 0;
        int numNonZeroTeams = (teamCounts[0] > 0) ? 1 : 0;
        for (int i = 1; i < teamCounts.Count; ++i)
        {
            if (teamCounts[i] > 0)
            {
                ++numNonZeroTeams;
            }
            // Only neighbouring non-empty teams are compared, and only increases from one team to
            // the next raise the value. [1,2] gives 1; [2,1] gives 0.
            if (teamCounts[i - 1] != teamCounts[i] && teamCounts[i - 1] != 0 && teamCounts[i] != 0)
            {
                maxInbalance = Mathf.Max(maxInbalance, teamCounts[i] - teamCounts[i - 1]);
            }
        }

        // Fewer filled teams than the maximum counts as a shortfall only when enough players are
        // joined to fill every team.
        bool hasLessTeamsThanMax = numNonZeroTeams < maxTeams && !(GetNumPlayersInGame() < maxTeams);
        bool equalPlayers = (numNonZeroTeams % 2 == 0 && maxInbalance == 0) || (numNonZeroTeams % 2 == 1 && ((maxInbalance <= 1 && isStrict) || !isStrict));
        Debug.LogFormat("LessTeamsThanMax: {0} EqualPlayers: {1} isStrict: {2} result: {3}", hasLessTeamsThanMax, equalPlayers, isStrict, (equalPlayers && !hasLessTeamsThanMax));

        if (isStrict)
        { 
            return (equalPlayers) && (!hasLessTeamsThanMax);
        }

        return numNonZeroTeams >= minTeams;
    }

    /// <summary>
    /// Without duplicates allowed, a slot's picks are unique unless some other active, joined slot
    /// matches every picker index.
    /// </summary>
    public bool IsUniqueSelection(rwPlayerSlot slotInQuestion)
    {
        // We don't need to enforce uniqueness if we allow duplicates
        if(allowDuplicates)
        {
            return true;
        }

        bool unique = true;
        for (int i = 0; i < playerSlots.Count; ++i)
        {
            if(playerSlots[i].isActiveAndEnabled && playerSlots[i].IsInGame() && slotInQuestion != playerSlots[i] && !slotInQuestion.IsUniqueAgainst(playerSlots[i]))
            {
                unique = false;
                break;
            }
        }
        return unique;
    }

    public void RepositionPrompts()
    {
        GetResolutionAdjust();
        var maxPerRow = MaxPerRow();
        var resolutionScalar = resolutionAdjust.GetCurrentScalarResolution();

        var currentWidth = resolutionScalar.x;
        var currentHeight = resolutionScalar.y;

        // Single row: slot i is centred in column i. With width 1920 and 3 slots (column width
        // 640), the x positions are -640, 0 and 640.
        if (playerSlots.Count <= maxPerRow)
        {
            for (int i = 0; i < playerSlots.Count; ++i)
            {
                playerSlots[i].SetDesiredPosition(new Vector2(-(currentWidth * 0.5f) + GetSlotWidth(maxPerRow) * i + 0.5f * GetSlotWidth(maxPerRow), 0));
            }
        }
        else
        {
            int activeRow = 0;
            int rows = Mathf.CeilToInt((float)playerSlots.Count / (float)maxPerRow);
            for (int i = 0; i < playerSlots.Count; ++i)
            {
                var vertSide = 1.0f;
                var distIdx = i % maxPerRow;
                // activeRow is 1-based and increases at the first slot of each row.
                if ((i) % maxPerRow == 0)
                {
                    ++activeRow;
                }
                // Full rows keep maxPerRow columns; a short last row shrinks to its own count, so
                // its slots are spread across the full width. With 5 slots and 3 per row, row 2
                // computes 3 + min(5-6, 0) = 2 columns.
                var currentRowMax = maxPerRow + Mathf.Min(playerSlots.Count - (activeRow * maxPerRow), 0);

                // Every slot past the first row is placed on the lower band, 18% of the height
                // below centre; the first row sits the same distance above.
                if (i > maxPerRow - 1)
                {
                    vertSide = -1.0f;
                }
                playerSlots[i].SetDesiredPosition(new Vector2(-(currentWidth * 0.5f) + GetSlotWidth(currentRowMax) * distIdx + 0.5f * GetSlotWidth(currentRowMax), currentHeight * 0.18f * vertSide));

            }
        }
    }

    public override void NotifyAttached()
    {
        base.NotifyAttached();
    }

    public override void NotifyRemoved()
    {
        // Each slot is destroyed, and the list cleared, before the base layer handles removal.
        for (int i = playerSlots.Count - 1; i >= 0; --i)
        {
            playerSlots[i].DestroySlot();
        }
        playerSlots.Clear();
        base.NotifyRemoved();
    }

    public void RemovePrompt(int id)
    {
        bool removed = false;
        int indexRemoved = 0;
        // If more than one slot had the ID, the last match is the one removed.
        for (int i = 0; i < playerSlots.Count; ++i)
        {
            if (playerSlots[i].playerControllerID == id)
            {
                indexRemoved = i;
                removed = true;
            }
        }

        if (!removed)
        {
            Debug.LogWarning("Attempting to remove a player prompt we don't have: " + id);
            return;
        }
        playerSlots[indexRemoved].DestroySlot();
        playerSlots.RemoveAt(indexRemoved);

        RepositionPrompts();

        // With the last controller gone, the no-controllers warning shows again with a fresh
        // random text.
        if (playerSlots.Count == 0)
        {
            SetNoControllersWarningActive(true);
        }
    }

    public override bool DeviceAdded(Rewired.Player additionalDevice, int index)
    {
        bool addedToLayer = false;
        // A prompt is created only when the base layer accepted the device, so slots stay in step
        // with the layer's actions.
        if (base.DeviceAdded(additionalDevice,index))
        {
            AddPrompt(additionalDevice.id);
            addedToLayer = true;
        }
        

        return addedToLayer;
    }

    public override bool DeviceRemoved(Rewired.Player device, int index)
    {
        Debug.LogFormat("Device {0} Detached: Player select is removing prompt @ {1}", device.name, index);
        // Removing a prompt for an ID that has none only logs a warning before the base removal
        // runs.
        RemovePrompt(device.id);
        return base.DeviceRemoved(device,index);
    }

    /// <summary>
    /// Returns null when no slot has that controller ID.
    /// </summary>
    public rwPlayerSlot GetPrompt(int playerID)
    {
        for (int i = 0; i < playerSlots.Count; ++i)
        {
            if (playerSlots[i].playerControllerID == playerID)
                return playerSlots[i];
        }
        return null;
    }
}
