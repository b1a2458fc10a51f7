/*
 * Keeps one player's data alive across scene loads: profile, model index, player id, team, place,
 * card hand and visual attachments, plus a link to the avatar in play. The avatar link changes
 * through SetCurrentPlayer, ClearCurrentPlayer and ClearGameData, which keep hasCurrentPlayer in
 * step with it. Attachment and input-restriction changes reach the avatar only while one is
 * present. Event counts, totals and ratios go through the profile's event tracker, so those
 * methods need a profile.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

/// <summary>
/// this class is designed as a container that hold a profile. Its persistant between scenes
/// among other things.
/// </summary>
public class rwPlayerPersistance : rwBase {

    #region delegates
    public delegate void OnPlayerAvatarDestroyed();
    /// <summary>
    /// Fires when the avatar link goes from present to absent through SetCurrentPlayer(null) or
    /// ClearCurrentPlayer. ClearGameData does not fire it.
    /// </summary>
    public OnPlayerAvatarDestroyed avatarDestroyed;
    public delegate void OnPlayerAvatarReceived();
    /// <summary>
    /// Fires on every non-null SetCurrentPlayer, including a repeat of the same avatar.
    /// </summary>
    public OnPlayerAvatarReceived avatarReceived;
    #endregion

    #region variables

    rwPlayerProfile profile;
    // player info
    protected int profileIdx;
    protected int modelIndex;
    protected int playerId;
    protected int currentPlace;
    /// <summary>
    /// A value of -1 means no team. SetCurrentPlayer replaces it with the avatar's TeamId, and
    /// ClearGameData restores -1.
    /// </summary>
    protected int currentTeamId = -1;
    public GameObject slapHandPrefab;
    public List<string> visualAttachements;
    /// <summary>
    /// CanReceiveCards reports false once the hand holds this many cards; DrawCard itself does not
    /// check this limit.
    /// </summary>
    public int maxCardsInHand = 9;
    // card hand - current
    public rwSlapHand cardHand;
    /// <summary>
    /// Set from whether CreateCardHand found an rwSlapHand, and cleared by ClearGameData. It guards
    /// DrawCard and CanReceiveCards.
    /// </summary>
    bool hasCardHand = false;
    //spawning
    public bool bCanSpawnItems = true;
    //
    protected rwInputRestrictions inputRestrictions;
    //current player state
    protected rwPlayer currentPlayer;
    protected bool hasCurrentPlayer;
    public GameObject playerGameObjectPrefab;
    //
    public bool showIndicator;
    protected bool bIsInGame;
    bool bShouldBlockRespawn;

    /// <summary>
    /// Fixed in GetReferences by whether the player prefab carries an rwPlayerAI, not by the
    /// spawned avatar.
    /// </summary>
    bool isAiControlled;

    #endregion

    #region startup

    void Start() {
        GetReferences(false);
    }


    protected override bool GetReferences(bool bForce = false) {

        bool bSuccess = false;

        //skip find if we've found all pertinent references before and not forcing, skip it
        if(!this.HasCompletedGetReferences) {

            // The guard reads only HasCompletedGetReferences, and bForce is simply passed to the
            // base call. Once references are complete, the method returns false and does nothing.
            bSuccess = base.GetReferences(bForce);

            AddContainedObject(this);
            // DontDestroyOnLoad keeps this GameObject when a new scene loads, which is what lets
            // the data persist.
            DontDestroyOnLoad(gameObject);
            isAiControlled = playerGameObjectPrefab.GetComponent<rwPlayerAI>() != null;
        }
        return bSuccess;
    }
    #endregion


    #region property accessors

    public int ModelIndex {
        get { return modelIndex; }
    }

    public rwPlayer CurrentPlayer {
        get {
            return currentPlayer;
        }
    }

    public bool HasCurrentPlayer {
        get {
            return hasCurrentPlayer;
        }
    }

    public int CurrentTeamID {
        get {
            return currentTeamId;
        }
    }

    public int PlayerID {
        get {
            return playerId;
        }
    }
    /// <summary>
    /// ALL stops the avatar moving, and any other value lets it move. With no avatar the value is
    /// only stored; nothing here applies it to an avatar set later.
    /// </summary>
    public void SetInputRestrictions(rwInputRestrictions restrictions) {
        inputRestrictions = restrictions;

        if (HasCurrentPlayer) {
            if (inputRestrictions == rwInputRestrictions.ALL) {
                CurrentPlayer.SetCanMove(false);
            } else {
                CurrentPlayer.SetCanMove(true);
            }
        }

    }
    public void WipeBoardAndRules() {
        board.Reset();
        ruleMaster.Reset();
    }

    public bool ShouldBlockAutoRespawn {
        get {
            return bShouldBlockRespawn;
        }
        set {
            bShouldBlockRespawn = value;
        }
    }



    #endregion

    #region setters

    public rwInputRestrictions GetInputRestrictions() {
        return inputRestrictions;
    }

    /// <summary>
    /// Needs a profile; a null profile throws here.
    /// </summary>
    public string ProfileName {
        get {
            return profile.name;
        }
    }

    public int GetCurrentPlace() {
        return currentPlace;
    }

    public void SetPlace(int place) {
        currentPlace = place;
    }

    /// <summary>
    /// A non-null avatar copies its TeamId and fires avatarReceived. Null fires avatarDestroyed
    /// only if an avatar was present, so repeated nulls notify only once.
    /// </summary>
    public void SetCurrentPlayer(rwPlayer player) {
        currentPlayer = player;

        if (currentPlayer != null) {
            hasCurrentPlayer = true;
            currentTeamId = currentPlayer.TeamId;
            if (avatarReceived != null) {
                avatarReceived();
            }
        }
        else {
            if (avatarDestroyed != null) {
                if (hasCurrentPlayer) avatarDestroyed();
            }
            hasCurrentPlayer = false;
        }
    }

    /// <summary>
    /// Decides whether to notify from currentPlayer itself rather than from the flag, then clears
    /// both.
    /// </summary>
    public void ClearCurrentPlayer() {
        if (avatarDestroyed != null) {
            if (currentPlayer != null) avatarDestroyed();
        }
        currentPlayer = null;
        hasCurrentPlayer = false;
    }


    //for tutorial
    public void SetProfile(rwPlayerProfile profile) {
        this.profile = profile;
        profile.GetPlayerFile();
    }

    #endregion

    #region event methods


    /// <summary>
    /// Returns 0 and logs an error when there is no profile, so a result of 0 can also mean missing
    /// data.
    /// </summary>
    public int SecondsSinceEvent(rwEventType eventType) {
        if (profile != null) {
            return profile.eventTracker.GetSecondsSince(eventType);
        }
        else {
            Debug.LogErrorFormat("Persistant Player {0} has no player profile", name);
        }
        return 0;
    }

    public void IncrementEvent(rwEventType eventType) {
        profile.eventTracker.IncrementEvent(eventType, currentPlayer);
        // Integer Random.Range excludes the maximum, so this picks 0 or 1. An AI avatar therefore
        // emotes on about half of the listed events; unlisted event types never emote.
        if (IsAIControlled && HasCurrentPlayer &&Random.Range(0,2) == 1) {
            switch (eventType) {
                case rwEventType.KICK_BALL:
                CurrentPlayer.Emote(PlayerEmoteType.HAPPY);
                break;
                case rwEventType.DASH:
                currentPlayer.Emote(PlayerEmoteType.ANGRY);
                break;
                case rwEventType.BUMPER_COLLIDED:
                currentPlayer.Emote(PlayerEmoteType.SAD);
                break;
                case rwEventType.DAMAGE_TAKEN:
                currentPlayer.Emote(PlayerEmoteType.SAD);
                break;
                case rwEventType.HIT_FRIEND_WITH_DASH:
                currentPlayer.Emote(PlayerEmoteType.NEUTRAL);
                break;
                case rwEventType.PLAYER_COLLISION:
                currentPlayer.Emote(PlayerEmoteType.ANGRY);
                break;
                case rwEventType.WIN:
                currentPlayer.Emote(PlayerEmoteType.HAPPY);
                break;
            }
        }
    }

    /// <summary>
    /// This overload only records the amount and triggers no emote.
    /// </summary>
    public void IncrementEvent(rwEventType eventType, int amount) {
        profile.eventTracker.IncrementEvent(eventType, amount, currentPlayer);
    }

    public long GetEventGameTotal(rwEventType eventType) {
        return profile.eventTracker.GetEventGameTotal(eventType);
    }

    public float GetEventGameRatio(rwEventType eventTypeA, rwEventType eventTypeB) {
        long GAeventCount = profile.eventTracker.GetEventGameTotal(eventTypeA);
        long TPeventCount = profile.eventTracker.GetEventGameTotal(eventTypeB);

        // A zero second count gives float.MaxValue, even when the first count is also 0. Counts of
        // 3 and 4 give 0.75.
        if (TPeventCount == 0) return float.MaxValue;
        return (float)GAeventCount / (float)TPeventCount;
    }

    public long GetEventLifetimeTotal(rwEventType eventType) {
        return profile.eventTracker.GetEventLifetimeTotal(eventType);
    }

    #endregion

    #region avatar control
    public void AddVisualAttachement(string attachmentName) {
        visualAttachements.Add(attachmentName);
        if (hasCurrentPlayer) {
            currentPlayer.AddAttachment(attachmentName);
        }

    }

    public void RemoveVisualAttachement(string attachmentName) {
        // List.Remove drops only the first match, so adding a name twice and removing it once
        // leaves one copy listed.
        visualAttachements.Remove(attachmentName);
        if (hasCurrentPlayer) {
            currentPlayer.RemoveAttachment(attachmentName);
        }
    }

    /// <summary>
    /// Returns the live list, so a caller's edits skip the avatar updates made by the add and
    /// remove methods.
    /// </summary>
    public List<string> GetVisualAttachements() {
        return visualAttachements;
    }


    public void SetModelIndex(int index) {
        modelIndex = index;
    }

    public void SetPlayerId(int id, string postFix = "") {
        playerId = id;
        // For id 2 and no postfix, the object is named PlayerPersistance_2.
        name = string.Format("PlayerPersistance_{0}{1}", id, postFix);
    }

    /// <summary>
    /// SetCurrentPlayer later overwrites this with the avatar's team.
    /// </summary>
    public void SetTeamId(int id) {
        currentTeamId = id;
    }


    public void DrawCard(rwSlapCard card) {
        // A null card or a missing hand is ignored silently.
        if (card && hasCardHand) {
            cardHand.AddCard(card);
        }
    }

    public bool CanReceiveCards() {
        return (hasCardHand && cardHand.GetCardCount() < maxCardsInHand);
    }



    public virtual GameObject GetInstModel() {
        return rwStaticLoading.GetLoadedModel(modelIndex);
    }



    /// <summary>
    /// This function should wipe all data gathered in the game, so that another game can be played
    /// </summary>
    public void ClearGameData() {
        // Drops the avatar without firing avatarDestroyed, and forgets the hand without destroying
        // it. Profile, ids, model, place and attachments are kept.
        hasCurrentPlayer = false;
        currentPlayer = null;
        currentTeamId = -1;
        cardHand = null;
        hasCardHand = false;
        SetIsInGame(false);
    }

    #endregion


    #region Debug
    public void DebugScramble() {

        List<rwPlayerProfile> profiles = rwStaticLoading.GetAllPlayerProfiles();

        // An empty profile list gives index 0, and the access on the next line then throws.
        profileIdx = Random.Range(0, profiles.Count);
        profile = profiles[profileIdx];
        modelIndex = Random.Range(0, rwStaticLoading.GetNumModels());
    }

    #endregion

    #region in game state stuff
    public void SetIsInGame(bool available) {
        bIsInGame = available;
    }

    public bool IsInGame {
        get {
            return bIsInGame;
        }
    }

    #endregion

    #region cardhand Creation

    public void CreateCardHand() {
        if (!hasCardHand) {
            // A hand is created only while none exists. It is spawned at (-100,-100,-100) in the
            // managers pool, then parented under the game canvas.
            GameObject go = rwStaticLoading.InstantiateInPool(rwPoolType.MANAGERS, slapHandPrefab, new Vector3(-100f, -100, -100), Quaternion.identity, null);
            cardHand = go.GetComponent<rwSlapHand>();
            cardHand.GetComponent<rwSlapHand>().transform.SetParent(rwGameMode.Instance.GameCanvas.transform);
            hasCardHand = (cardHand != null);
        }
    }

    #endregion


    #region static methods

    public static string GetPrefix(int index) {
        // GetPrefix(0) returns "p0_".
        return "p" + index.ToString() + "_";
    }


    public string GetPlayerIDString() {
        if (showIndicator) {
            // The id is shown 1-based, so player id 0 displays as 1. The result is blank when
            // showIndicator is off.
            return string.Format("{0}", playerId + 1);
        }
        return string.Empty;
    }


    //restore to a good state
    //invoked after reverting to prefab in game map
    public void OnGameSetupComplete() {
        GetReferences(true);
    }

    public bool CanSpawnItem() {
        return bCanSpawnItems;
    }

    public void SetCanSpawnItem(bool value) {
        bCanSpawnItems = value;
    }
    public bool SavePlayerStats() {
        // Needs a profile, and returns true whenever SavePlayerFile returns without throwing.
        profile.SavePlayerFile();
        return true;
    }

    public bool IsAIControlled {
        get {
            return isAiControlled;
        }
    }

    #endregion
}


// as the tutorial progresses, a state machine will cause the player to have certian functionalities
// removed or accessible based on the state of the tutorial.
// It will call the appropriate methods and respond to the appropriate delegates
public enum rwInputRestrictions {
    /// <summary>
    /// Only ALL changes anything in SetInputRestrictions; every other value, including
    /// END_OF_MATCH, lets the avatar move.
    /// </summary>
    NONE,           //player has all abilities
    NO_KICK,        //player cant kick the ball
    NO_THROW,        // player cant hold or throw objects
    NO_FIXED_UPDATE,
    ALL,//player only has wasd
    END_OF_MATCH
}
