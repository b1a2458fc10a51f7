/*
 * One joinable panel on the player-select screen, created and positioned by rwPlayerSelectManager.
 * On start it binds the controller's persistent player record and profile, spawns a preview camera
 * rendering into that controller's texture, and hands the camera to its rwRoboPicker. The manager
 * feeds it actions each frame through CheckInput. Select joins and readies, back un-readies or
 * leaves, the vertical stick moves the highlight between pickers, the horizontal stick changes the
 * highlighted picker's value, and the aim axis rotates the previews. Joining shifts picks until
 * they differ from other joined slots and teams balance. Each new target position from the manager
 * is animated along moveCurve with a tilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;



public class rwPlayerSlot : MonoBehaviour
{

    /// <summary>
    /// Used as the index into renderTextures, as the persistent player key, and shown one-based in
    /// the labels (ID 0 shows as P1).
    /// </summary>
    public int playerControllerID;

    /// <summary>
    /// Pickers in navigation order. IsUniqueAgainst compares them index by index with another
    /// slot's list, so every slot needs the same picker layout.
    /// </summary>
    public List<rwPicker> NavigatableUI = new List<rwPicker>();

    public Text  promptText;
    public GameObject postJoinUI;
    public GameObject preJoinUI;
    /// <summary>
    /// Index of the highlighted picker; MoveNav wraps it at both ends.
    /// </summary>
    private int UINavIndex = 0;

    public rwPicker readyPicker;
    public GameObject selectionBackdrop;
    public rwUIElement selectionLeftArrow;
    public rwUIElement selectionRightArrow;

    public GameObject cameraRenderTargetPrefab;

    public float arrowHorizontalOffset;

    public RawImage renderTargetOutput;
    public List<RenderTexture> renderTextures;

    public Text playerIndexIndicator;

    public GameObject playerPersistancePrefab;
    public rwPlayerSelectManager selectManager;

    private float curMoveTime = 0.0f;

    public float rotSpeedModifier = 2.0f;

    /// <summary>
    /// Format string that receives the one-based player number.
    /// </summary>
    public string pressPrompt = "P{0} PRESS";

    // This is the curve that determines how we move from our previous to new positions when the a prompt is added / removed
    [Tooltip("This is the curve that determines how we move from our previous to new positions when the a prompt is added /removed")]
    public AnimationCurve moveCurve;


    private rwRoboPicker roboPicker;
    private bool isInGame;
    private Camera cameraRenderTarget;
    private rwPlayerPersistance persistance;
    private bool isReady = false;
    private bool hasPerformedPostStartLogic = false;

    private Vector2 desiredAnchoredPosition;
    private Vector2 previousAnchoredPosition;
    private bool isMoving = false;
    /// <summary>
    /// Updated by SetDesiredPosition; the animation in Update does not read it.
    /// </summary>
    private float moveDistance = 0.0f;

    private RectTransform rectTransform;

    public float moveDuration = 0.4f;
    /// <summary>
    /// Degrees of z tilt at the start of a move; it falls to zero as the curve reaches 1.
    /// </summary>
    public float moveMaxTilt = 20.0f;

    /// <summary>
    /// Runs its body once, on the first Update after every slot's Start. It initialises the
    /// pickers, then either offsets picks away from other slots or just picks the first picker. It
    /// also gives moveCurve a linear 0-to-1 default if it has no keys. Update animates movement
    /// only after this has returned true.
    /// </summary>
    bool PostStart()
    {
        if(!hasPerformedPostStartLogic)
        {
            if (hasPerformedPostStartLogic)
                return false;


            for (int i = 0; i < NavigatableUI.Count; ++i)
            {
                NavigatableUI[i].Init();
            }

            if (selectManager.playerSlots.Count > 1 && !selectManager.allowDuplicates)
            {
                OffsetFromAll();
            }
            else
            {
                NavigatableUI[0].Pick();
            }

            hasPerformedPostStartLogic = true;
            if (moveCurve.length == 0)
            {
                Debug.LogWarningFormat("Player Slot {0} has no movement curve, creating a default...", name);
                moveCurve.AddKey( 0, 0.0f);
                moveCurve.AddKey( 1, 1.0f);
            }

        }
        return hasPerformedPostStartLogic;
    }

    void Start()
    {
        OnStart();
    }

    void OnStart()
    {
        rectTransform = GetComponent<RectTransform>();

        persistance = rwPersistantPlayerManager.Instance.GetOrAddPlayer(playerControllerID);
        var profiles = rwStaticLoading.GetAllPlayerProfiles();
        // The persistent record's PlayerID indexes the loaded profile list, so that list needs an
        // entry for every player ID in use.
        persistance.SetProfile(profiles[persistance.PlayerID]);
        postJoinUI.SetActive(isInGame);

        // Preview cameras sit 1000 units above the slot and 20 units apart per controller ID, so
        // each one frames only its own robot placed by the manager.
        var obj = GameObject.Instantiate(cameraRenderTargetPrefab, transform.position + Vector3.up * 1000.0f + Vector3.up * ((float)playerControllerID) * 20.0f, Quaternion.identity);
        
        cameraRenderTarget = obj.GetComponent<Camera>();

        // A texture is assigned only when one exists for this ID; otherwise the camera keeps
        // whatever target the prefab had.
        if (renderTextures.Count > playerControllerID)
        {
            cameraRenderTarget.targetTexture = renderTextures[playerControllerID];
            renderTargetOutput.texture = cameraRenderTarget.targetTexture;
        }

        if(NavigatableUI.Count > 0)
        {
            for(int i = 0; i < NavigatableUI.Count; ++i)
            {
                NavigatableUI[i].parentSlot = this;
                rwRoboPicker cast = NavigatableUI[i] as rwRoboPicker;
                if(cast != null)
                {
                    roboPicker = cast;
                    roboPicker.pickerCam = cameraRenderTarget;
                }
            }
        }
        playerIndexIndicator.text = string.Format("P{0}", playerControllerID + 1);
        promptText.text = string.Format(pressPrompt, playerControllerID + 1);
        // A zero move places the highlight backdrop and arrows on the first valid picker.
        MoveNav(0);
    }

    void Update()
    {
        if (PostStart())
        {
            if (isMoving)
            {
                if(curMoveTime >= moveDuration)
                {
                    // At the end the slot snaps exactly to the target and its rotation is zeroed,
                    // so curve overshoot or frame steps leave no offset or tilt.
                    curMoveTime = 0.0f;
                    rectTransform.anchoredPosition = desiredAnchoredPosition;
                    previousAnchoredPosition = desiredAnchoredPosition;
                    Quaternion rot = rectTransform.localRotation;
                    rot.eulerAngles = Vector3.zero;
                    rectTransform.localRotation = rot;
                    isMoving = false;
                }
                else
                {
                    curMoveTime += Time.deltaTime;

                    // Progress is the curve value at the elapsed fraction of moveDuration. With
                    // moveMaxTilt 20 and a curve value of 0.25 on a rightward move, the tilt is 20
                    // × 0.75 = 15 degrees. Leftward or purely vertical moves tilt the other way,
                    // because any x ≤ 0 uses -1.
                    var dist = moveCurve.Evaluate(curMoveTime / moveDuration);

                    Vector2 moveCurveResult = (desiredAnchoredPosition - previousAnchoredPosition) * dist;
                    Vector3 curPosition = previousAnchoredPosition + moveCurveResult;

                    rectTransform.anchoredPosition = curPosition;
                    Quaternion rot = rectTransform.localRotation;
                    Vector3 euler = rot.eulerAngles;
                    euler.z = moveMaxTilt * (1.0f - dist) * (moveCurveResult.x > 0.0f ? 1 : -1);
                    rot.eulerAngles = euler;
                    rectTransform.localRotation = rot;
                }
            }

        }
    }

    public bool IsReady()
    {
        return isReady;
    }

    public bool IsInGame()
    {
        return isInGame;
    }
    
    public void SetReady(bool tf)
    {
        isReady = tf;
        if (isReady)
        {
            // Requires an rwRoboPicker and an rwTeamPicker among the children; their current model
            // and team go to persistence only when becoming ready.
            persistance.SetModelIndex(GetComponentInChildren<rwRoboPicker>().ModelIndex);
            persistance.SetTeamId(GetComponentInChildren<rwTeamPicker>().TeamId);
            persistance.SetIsInGame(true);
        }
        else
        {

            persistance.SetIsInGame(false);
        }
    }

    public void SetModelPick(string modelName)
    {
        playerIndexIndicator.text = string.Format("P{0}: {1}", playerControllerID + 1, modelName);
    }

    public bool PickersAreValid()
    {
        return selectManager.IsUniqueSelection(this);
    }

    public bool TeamsAreBlanaced(bool isStrict = false)
    {
        return selectManager.TeamsAreBalanced(isStrict);
    }

    public rwPicker GetPickerByType(rwPickerType pickType)
    {
        for(int i = 0; i < NavigatableUI.Count; ++i)
        {
            if (NavigatableUI[i].PickType == pickType)
            {
                return NavigatableUI[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Repeats full passes until no other joined slot shares all of this slot's picks and strict
    /// team balance holds. Each conflict advances pickers through OffsetFrom.
    /// </summary>
    public void OffsetFromAll()
    {
        bool uniqueListing = false;
        while (!uniqueListing)
        {
            uniqueListing = true;
            for (int i = 0; i < selectManager.playerSlots.Count; ++i)
            {
                if (this != selectManager.playerSlots[i] && selectManager.playerSlots[i].IsInGame())
                {
                    if (!IsUniqueAgainst(selectManager.playerSlots[i]) || !TeamsAreBlanaced(true))
                    {
                        OffsetFrom(selectManager.playerSlots[i]);
                        uniqueListing = false;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Advances pickers in list order, one step each, stopping as soon as this slot is unique and
    /// strictly balanced. Earlier pickers therefore change first.
    /// </summary>
    public void OffsetFrom(rwPlayerSlot otherSlot)
    {
        for (int pickIt = 0; pickIt < NavigatableUI.Count; ++pickIt)
        {
            if (IsUniqueAgainst(otherSlot) && TeamsAreBlanaced(true))
            {
                break;
            }
            NavigatableUI[pickIt].PickRight();
        }
    }

    /// <summary>
    /// Unique means at least one picker index differs; a slot with no pickers is never unique.
    /// </summary>
    public bool IsUniqueAgainst(rwPlayerSlot otherSlot)
    {
        bool unique = false;
        for(int i = 0; i < NavigatableUI.Count; ++i)
        {
            if(NavigatableUI[i].CurrentPickIndex != otherSlot.NavigatableUI[i].CurrentPickIndex)
            {
                unique = true;
                break;
            }
        }

        return unique;
    }

    public void SetAvailable(bool available)
    {
        // Persistence is bound in OnStart, so calls that arrive before then are ignored.
        if (persistance)
        {
            persistance.SetIsInGame(available);
        }
    }

    /// <summary>
    /// Offsets picks both before and after the pickers refresh their data; the second pass only
    /// runs when several slots exist and duplicates are not allowed. Joining or leaving always
    /// clears isReady directly, without going through the ready picker.
    /// </summary>
    void JoinGame(bool tf)
    {
        isInGame = tf;
        preJoinUI.gameObject.SetActive(!isInGame);
        postJoinUI.SetActive(isInGame);
        if (isInGame)
        {
            OffsetFromAll();
            rwAudioMaster.PlayClip(rwCueName.MENU_ACCEPT);
        }
        else
        {
            rwAudioMaster.PlayClip(rwCueName.MENU_BACKOUT);
        }

        for(int i = 0; i < NavigatableUI.Count; ++i)
        {
            NavigatableUI[i].RefreshData();
        }

        if (isInGame && selectManager.playerSlots.Count > 1 && !selectManager.allowDuplicates)
        {
            Debug.LogFormat("Offsetting slot {0}", playerControllerID);
            OffsetFromAll();
        }

        MoveNav(0);

        isReady = false;
    }

    void DisableNavigatableUI()
    {
        for(int i = 0; i < NavigatableUI.Count; ++i)
        {
            NavigatableUI[i].Disable();
        }
    }

    void EnableNavigatableUI()
    {
        for (int i = 0; i < NavigatableUI.Count; ++i)
        {
            NavigatableUI[i].Disable();
        }
    }

    void MoveNav(int moveAmt)
    {
        if(NavigatableUI.Count == 0)
        {
            return;
        }
        // Wraps around both ends: with 3 pickers, index 2 plus 1 becomes 0, and 0 minus 1 becomes
        // 2.
        UINavIndex += moveAmt;

        if (UINavIndex > NavigatableUI.Count - 1)
        {
            UINavIndex = 0;
        }
        else if (UINavIndex < 0)
        {
            UINavIndex = NavigatableUI.Count - 1;
        }

        // Pickers with nothing valid to pick are skipped by recursing in the same direction; a
        // zero move counts as forward.
        if (!NavigatableUI[UINavIndex].HasAnyValidPicks())
        {
            MoveNav((moveAmt >= 0) ? 1 : -1);
        }

        var pos = selectionBackdrop.GetComponent<RectTransform>().anchoredPosition;
        pos.y = NavigatableUI[UINavIndex].GetComponent<RectTransform>().anchoredPosition.y;

        selectionLeftArrow.GetComponent<RectTransform>().anchoredPosition = pos + Vector2.left * (NavigatableUI[UINavIndex].GetComponent<RectTransform>().sizeDelta.x * 0.5f + arrowHorizontalOffset + NavigatableUI[UINavIndex].additionalArrowHorizontalOffset);
        selectionRightArrow.GetComponent<RectTransform>().anchoredPosition = pos + Vector2.right * (NavigatableUI[UINavIndex].GetComponent<RectTransform>().sizeDelta.x * 0.5f + arrowHorizontalOffset + NavigatableUI[UINavIndex].additionalArrowHorizontalOffset);
        selectionBackdrop.GetComponent<RectTransform>().anchoredPosition = pos;
        // The backdrop is centred at the picker's height and made 4 units larger in each
        // dimension. The arrows sit half the picker's width plus both offsets to either side.
        selectionBackdrop.GetComponent<RectTransform>().sizeDelta = new Vector2(NavigatableUI[UINavIndex].GetComponent<RectTransform>().sizeDelta.x + 4.0f, NavigatableUI[UINavIndex].GetComponent<RectTransform>().sizeDelta.y + 4.0f);

        // Moving the backdrop just before the picker in sibling order draws it behind the picker.
        selectionBackdrop.transform.SetSiblingIndex(Mathf.Max(0, NavigatableUI[UINavIndex].transform.GetSiblingIndex() - 1));
    }

    /// <summary>
    /// Toggles readiness through readyPicker.Confirmed, which flips its own state and calls
    /// SetReady(bool) back. isReady is therefore already updated when the arrows and cue are
    /// chosen.
    /// </summary>
    public void SetReady()
    {
        readyPicker.Confirmed();
        selectionRightArrow.SetIsActive(!isReady);
        selectionLeftArrow.SetIsActive(!isReady);
        if (isReady)
        {
            rwAudioMaster.PlayClip(rwCueName.MENU_ACCEPT);
        }
        else
        {
            rwAudioMaster.PlayClip(rwCueName.MENU_BACKOUT);
        }
    }

    public void DestroySlot()
    {
        // roboPicker is set in OnStart only if a rwRoboPicker is among NavigatableUI.
        Destroy(cameraRenderTarget.gameObject);
        roboPicker.DestroyPicker();
        Destroy(gameObject); 
    }

    public void CheckInput(rwPlayerActions action)
    {
        // The join press returns at once, so the same select press does not also ready the slot.
        if (action.SelectButtonPressed && !isInGame)
        {
            JoinGame(true);
            return;
        }
        else if (action.BackButtonPressed && isInGame)
        {
            // Back first un-readies a ready slot; only a second back leaves the game, clearing
            // persistence and disabling the pickers.
            if (isReady)
            {
                SetReady();
            }
            else
            {
                JoinGame(false);
                
                SetAvailable(false);
                DisableNavigatableUI();

            }
        }
        else if (action.BackButtonPressed && !isInGame)
        {
            // Back on an unjoined slot asks the manager to leave the screen, which it allows only
            // if no slot has joined.
            selectManager.NotifyBackoutPressed();
        }

        if (isInGame)
        {
            float moveY = action.MenuYAxis;
            float prevMoveY = action.MenuYAxisPrev;
            float moveX = action.MenuXAxis;
            float prevMoveX = action.MenuXAxisPrev;

            

            if (action.SelectButtonPressed)
            {
                SetReady();
            }
            if (!isReady)
            {
                // Only the dominant stick axis acts in a given frame.
                if (Mathf.Abs(moveY) > Mathf.Abs(moveX))
                {
                    // Edge-triggered at 0.4: a move fires when the axis crosses past 0.4 from at
                    // or below it, so holding the stick moves once. Pushing down (negative y) goes
                    // to the next picker.
                    if (Mathf.Abs(prevMoveY) <= 0.4f && Mathf.Abs(moveY) > 0.4f)
                    {
                        if (moveY < 0.0f)
                        {
                            MoveNav(1);
                        }
                        else
                        {
                            MoveNav(-1);
                        }
                        rwAudioMaster.PlayClip(rwCueName.MENU_NAVIGATE);
                    }
                }
                else
                {
                    if (Mathf.Abs(prevMoveX) <= 0.4f && Mathf.Abs(moveX) > 0.4f)
                    {
                        if (moveX < 0.0f)
                        {
                            NavigatableUI[UINavIndex].PickLeft();
                            selectionLeftArrow.Notify();
                        }
                        else
                        {
                            NavigatableUI[UINavIndex].PickRight();
                            selectionRightArrow.Notify();
                        }

                        rwAudioMaster.PlayClip(rwCueName.MENU_NAVIGATE);
                    }
                }

            }

            var rot = Vector2.zero;
            // Horizontal aim turns the previews opposite to the stick, scaled by rotSpeedModifier;
            // without aim input the pickers still receive a zero rotation.
            if (action.AimXAxis != 0.0f)
            {
                rot.x = -action.AimXAxis * rotSpeedModifier;
            }

            for (int i = 0; i < NavigatableUI.Count; ++i)
            {
                NavigatableUI[i].Rotate(rot);
            }
        }
    }

    public void SetDesiredPosition(Vector2 desiredPos)
    {
        // Repeated calls with the same target do not restart the move. A new target starts from
        // the current on-screen position, so an interrupted slide continues without a jump.
        if(desiredPos != desiredAnchoredPosition)
        {
            curMoveTime = 0f;
            if(rectTransform)
            {
                previousAnchoredPosition = rectTransform.anchoredPosition;
            }
            moveDistance = Vector3.Distance(previousAnchoredPosition, desiredAnchoredPosition);
            isMoving = true;

            desiredAnchoredPosition = desiredPos;
        }
    }

    /// <summary>
    /// AddPrompt calls this before the slot's Start, so the RectTransform is fetched here if
    /// needed. Setting the previous and desired positions together means no animation plays.
    /// </summary>
    public void SetPositionImmediate(Vector2 desiredPos)
    {
        previousAnchoredPosition = desiredAnchoredPosition = desiredPos;
        if (!rectTransform)
        {
            rectTransform = GetComponent<RectTransform>();
        }

        rectTransform.anchoredPosition = desiredPos;
    }
}
