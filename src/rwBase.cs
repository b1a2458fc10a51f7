/*
 * Gives spawned game objects their shared blackboard, rule master and physics controller, and
 * handles pausing, resetting, colouring, forces and destruction for them. Unity's Awake, Start and
 * OnDestroy forward to virtual hooks, while OnSpawn calls GetReferences. GetReferences either
 * borrows the parent's or global blackboard and rule master, or fills this object's own ones from
 * them. It then makes sure a physics controller exists and records it and this object in
 * baseTypesContained. Bump, AddForce, Suspend and SetPhysicsEnabled only reach the physics
 * controller after that setup has run, and DeltaTime reads zero while the object is suspended.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

//========================
//
//========================
public class rwBase : MonoBehaviour
{
    //----------------
    //----------------
    public rwBlackboard board;
    public rwRuleMaster ruleMaster;
    public rwBase rwParent;
    public rwPlayer originator;
    public GameObject spawnEffect;
    protected Vector3 spawnLocation;
    protected rwPhysicsController physicsController;
    /// <summary>
    /// Set only inside GetReferences, so it stays false until GetReferences reaches its physics
    /// step, and the force and bump methods do nothing before then.
    /// </summary>
    private bool bHasPhysicsController;

    private bool isSuspended;

    /// <summary>
    /// Set by DestroySelf before Destroy is called, so repeated calls within the same frame do not
    /// run PreDestroy twice.
    /// </summary>
    private bool isMarkedForDestroy;

    private bool bHasCompletedGetReferences = false;
    /// <summary>
    /// Keyed by the generic type argument given to AddContainedObject. GetReferences registers the
    /// physics controller and this object here so other code can fetch them by type.
    /// </summary>
    public Dictionary<System.Type, object> baseTypesContained = new Dictionary<System.Type, object>();
    public bool shouldAttemptResetOnKillVolume = true;

    //----------------
    //----------------
    private void OnDestroy() {
        // Unity calls OnDestroy on every destruction path, including DestroySelf, so the game mode
        // unregistering happens in one place.
        OnDestroyCleanup();
    }

    //----------------
    //----------------
    private void Start() {
        OnStart();
    }

    //----------------
    //----------------
    private void Awake() {
        OnAwake();
    }
    //----------------
    //----------------

    //========================
    //
    //========================
    protected bool IsSuspended {
        get {
            return isSuspended;
        }
    }

    //========================
    //
    //========================
    protected bool HasCompletedGetReferences {
        get {
            return bHasCompletedGetReferences;
        }
    }

    //----------------
    //----------------
    protected virtual void SetObjectName() {
    }

    //----------------
    //----------------
    protected virtual void OnDestroyCleanup() {
        if (rwGameMode.Instance) {
            rwGameMode.Instance.RemoveActiveObject(this);
        }
    }

    //----------------
    //----------------
    protected virtual void PreDestroy() {

    }

    //----------------
    //----------------
    protected virtual void OnStart() {

    }
    //----------------
    //----------------
    protected virtual void OnAwake() {

    }

    //----------------
    //----------------
    protected virtual bool GetReferences(bool bForce = false) {
        // Returns false both when the work was already done and no force was asked for, and when
        // setup fails, so true means only "completed on this call".
        if (HasCompletedGetReferences && !bForce) return false;

        board = GetComponent<rwBlackboard>();
        ruleMaster = GetComponent<rwRuleMaster>();

        // Captured on every run, so ResetToSpawnLocation returns the object to where it stood when
        // references were last gathered.
        SetSpawnLocation(gameObject.transform.position);

        //----------------
        //----------------

        // Get blackboard - Check for existing one first
        if (board == null || bForce) {
            // Retrieve the parent's blackboard
            if (rwParent != null) {
                // With no blackboard component of its own, or when forced, the object shares the
                // parent's board instance instead of holding a copy.
                board = rwParent.board;
            }
            // If parent has no blackboard, use the global instance
            if (board == null) {
                if (rwGlobal.Instance)
                    board = rwGlobal.Instance.board;
            }
            if (!board) {
                UnityEngine.Debug.LogErrorFormat("{0} COULD NOT FIND GLOBAL BLACKBOARD?!", this.gameObject.name);
            }

        } else if (rwParent != null) {
            // Here the object has its own blackboard component, which it keeps and fills through
            // CopyFrom with the parent's board, or else with the global board.
            board.CopyFrom(rwParent.board);
        } else if (rwGlobal.Instance != null && rwGlobal.Instance.board != null) {
            board.CopyFrom(rwGlobal.Instance.board);
        }

        //----------------
        //----------------
        // Get ruleMaster - Check for existing one first
        if (ruleMaster == null || bForce) {
            // Retrieve the parent's rule master
            if (rwParent != null) {
                ruleMaster = rwParent.ruleMaster;
            }
            // If parent has no rule master, use the global instance
            if (ruleMaster == null) {
                if (rwGlobal.Instance)
                    ruleMaster = rwGlobal.Instance.ruleMaster;
            }
            if (!ruleMaster) {
                UnityEngine.Debug.LogErrorFormat("{0} COULD NOT FIND RULE MASTER?!", this.gameObject.name);
            }

        } else {

            // Copy rules from the parent, or else from the global instance
            ruleBase[] rules;
            if (rwParent != null) {
                // The object keeps its own rule master and receives new components of the same
                // rule types found on the parent, or else on the global object.
                rules = rwParent.GetComponents<ruleBase>();

            } else {
                rules = rwGlobal.Instance ? rwGlobal.Instance.GetComponents<ruleBase>() : new ruleBase[0];
            }
            for (int i = 0; i < rules.Length; ++i) {
                // The component is created from the runtime type, and its name and active flag are
                // then copied. For example, two rules on the parent give two new rule components
                // on ruleMaster's game object.
                ruleBase currRule = (ruleBase)ruleMaster.gameObject.AddComponent(rules[i].GetType());
                currRule.ruleName = rules[i].ruleName;
                currRule.isActive = rules[i].isActive;
            }
        }

        //----------------
        //----------------
        //----------------

        physicsController = GetComponent<rwPhysicsController>();
        // Set before the null check because the next lines add a controller when none is found, so
        // one always exists after this step.
        bHasPhysicsController = true;
        if (physicsController == null) {
            physicsController = gameObject.AddComponent<rwPhysicsController>();
        }
        physicsController.FindRigidbody();
        // The check matters because Dictionary.Add throws on a key that is already present.
        if (!HasContainedType<rwPhysicsController>())
            AddContainedObject<rwPhysicsController>(physicsController);
        //----------------
        //----------------

        //----------------
        //----------------
        // Banking for later use in other components
        if (ruleMaster && board && !HasContainedType<rwBase>()) {
            // Keyed as rwBase whatever the subclass is, because AddContainedObject keys by its
            // type argument. On a forced second run this key already exists, so the else branch
            // logs while the flag keeps its earlier value.
            AddContainedObject<rwBase>(this);
            bHasCompletedGetReferences = true;
        } else {

            UnityEngine.Debug.LogErrorFormat("Get References has NOT completed for {0} ({1}, {2})", name, ruleMaster != null ? "Has Rule Master" : "Has No Rule Master", board != null ? "Has Blackboard" : "Has No Blackboard");
        }

        return bHasCompletedGetReferences;
    }
    //----------------
    //----------------
    public virtual void ResetToSpawnLocation() {
        // Only linear velocity is cleared, so the object does not keep its old momentum after the
        // jump; angular velocity is left as it was.
        transform.position = spawnLocation;
        Rigidbody rigid = GetComponent<Rigidbody>();
        if (rigid != null) {
            rigid.velocity = Vector3.zero;
        }
    }
    //========================
    //
    //========================
    public virtual rwDamageType DamageDealType {
        get {
            return rwDamageType.GENERIC;
        }
    }
    //========================
    //
    //========================
    public Vector3 GetSpawnLocation() {
        return spawnLocation;
    }

    //========================
    //
    //========================
    public bool IsMarkedForDestroy {
        get {
            return isMarkedForDestroy;
        }
    }
    //----------------
    //----------------
    public virtual bool DestroySelf() {
        bool bReturn = false;
        if (!isMarkedForDestroy) {
            // Assigns true to both the flag and the return value. A second call returns false and
            // skips PreDestroy and Destroy.
            bReturn = isMarkedForDestroy = true;
            PreDestroy();
            Destroy(gameObject);
        }
        return bReturn;
    }

    public virtual void SetColors(rwColorScheme colorScheme) {
        // Each material receives colour 0 of the scheme on its main colour and on both _TintColor
        // and _Color, so shaders that use either property are tinted.
        Material[] mats = gameObject.GetComponent<Renderer>().materials;
        for (int i = 0; i < mats.Length; ++i) {
            mats[i].color = colorScheme.GetColor(0);
            mats[i].EnableKeyword("_TintColor");
            mats[i].SetColor("_TintColor", colorScheme.GetColor(0));
            mats[i].EnableKeyword("_Color");
            mats[i].SetColor("_Color", colorScheme.GetColor(0));
        }
    }

    //========================
    //
    //========================
    public virtual Vector3 GetExtents() {
        Collider collider = gameObject.GetComponent<Collider>();
        if (collider) {
            // The collider's world-space extents, which already include the scale. With no
            // collider the result is Vector3.one.
            return collider.bounds.extents;
        }

        return Vector3.one;
    }
    //========================
    //
    //========================
    public virtual void Bump(Vector3 bumpForce, bool ignoreMass = false) {
        if (HasPhysicsController) {
            PhysicsController.Bump(bumpForce, ignoreMass);
        }
    }



    //----------------
    //----------------
    public virtual JSONClass SaveOut() {
        return null;
    }
    //----------------
    //----------------
    public virtual void ReadIn(JSONClass inClass) {
    }

    //========================
    //
    //========================
    public virtual void OnSpawn() {
        // Called without force, so only the first completed run does any work and later spawns
        // return early.
        GetReferences();
    }

    //----------------
    //----------------
    public virtual void Suspend(bool bSuspend) {
        // Acts only when the state changes, so repeated calls with the same value do not call the
        // physics controller again.
        if (bSuspend != isSuspended) {
            isSuspended = bSuspend;

            if (PhysicsController) {
                PhysicsController.Suspend(bSuspend);
            }
        }
    }


    //========================
    //
    //========================
    public void SetSpawnLocation(Vector3 spawnLoc) {
        spawnLocation = spawnLoc;
    }

    //========================
    //
    //========================
    public float DeltaTime {
        get {
            // While suspended this returns 0; otherwise it returns the frame time, about 0.0167 at
            // 60 fps. Code that multiplies movement by it therefore freezes without any further
            // checks.
            float fDelta = Time.deltaTime;
            if (isSuspended)
                fDelta = 0.0f;
            return fDelta;
        }
    }
    public float FixedDeltaTime {
        get {
            float fDelta = Time.fixedDeltaTime;
            if (isSuspended)
                fDelta = 0.0f;
            return fDelta;
        }
    }

    //========================
    //
    //========================
    public rwPhysicsController PhysicsController {
        get {
            return physicsController;
        }
    }
    //========================
    //
    //========================
    public bool HasPhysicsController {
        get {
            // True once GetReferences has passed its physics step, whether or not the rest of
            // setup succeeded.
            return bHasPhysicsController;
        }
    }


    //========================
    //
    //========================
    public virtual void SetOriginator(rwPlayer player) {
        originator = player;
    }
    //========================
    //
    //========================
    public virtual void SetParent(rwBase parent) {
        rwParent = parent;
    }

    //========================
    //
    //========================
    public void AddContainedObject<T>(T inObject) {
        // The key is typeof(T), not the runtime type of inObject. Adding the same T twice throws,
        // so callers check HasContainedType first.
        baseTypesContained.Add(typeof(T), inObject);
    }
    //========================
    //
    //========================
    public bool HasContainedType(System.Type inType) {
        return baseTypesContained.ContainsKey(inType);
    }
    //========================
    //
    //========================
    public bool HasContainedType<T>() {
        return baseTypesContained.ContainsKey(typeof(T));
    }
    //========================
    //
    //========================
    public T GetContainedObject<T>() {
        // Throws KeyNotFoundException when T was never registered, and an invalid cast if the
        // stored object is not a T.
        return (T)baseTypesContained[typeof(T)];
    }


    //========================
    //
    //========================
    public rwPlayer GetOriginator() {
        return originator;
    }

    //========================
    //
    //========================
    public virtual Vector3 GetScalePercentage() {
        return Vector3.one;
    }
    //========================
    //
    //========================
    public bool HasGottenReferences() {
        return bHasCompletedGetReferences;
    }
    //----------------
    //----------------
    public virtual float ObjectHeight() {
        Renderer rend = GetComponent<Renderer>();
        // Twice the world-space half-height of the renderer bounds gives the full height. With no
        // renderer it logs a warning and returns 0.
        if (rend)
            return rend.bounds.extents.y * 2.0f;
        Debug.LogWarningFormat("{0} has no renderer", name);
        return 0.0f;
    }

    //----------------
    //----------------
    public virtual void EnableInteraction(bool bEnabled) {
    }
    //----------------
    //----------------
    public virtual void SetOrientation(Quaternion orient) {
        transform.rotation = orient;
    }

    /// ========================
    /// 
    /// ========================
    public virtual void SetPosition(Vector3 position) {
        transform.position = position;
    }

    /// ========================
    /// 
    /// ========================
    public virtual void SetPhysicsEnabled(bool tf) {
        if (HasPhysicsController) {
            PhysicsController.IsActive = tf;
            // Velocity is zeroed both when physics is turned on and when it is turned off, so the
            // object starts or stops from rest.
            PhysicsController.actingRigidbody.velocity = Vector3.zero;
        }
    }

    /// ========================
    /// 
    /// ========================
    public virtual void AddForce(Vector3 force, ForceMode mode) {
        if (HasPhysicsController) {
            PhysicsController.AddForce(force, mode, false);
        }
    }
    /// ========================
    /// 
    /// ========================
    public virtual void AddForceAtPosition(Vector3 force, Vector3 pos, ForceMode mode) {
        if (HasPhysicsController) {
            PhysicsController.AddForceAtPosition(force, pos, mode);
        }
    }
    //---------------- 
    //----------------
    public virtual void SubObjectCollisionEnter(rwBase baseObj, Collision col) {

    }

    //---------------- 
    //----------------
    public virtual void SubObjectCollisionStay(rwBase baseObj, Collision col) {

    }

    //---------------- 
    //----------------
    public virtual void SubObjectCollisionLeave(rwBase baseObj, Collision col) {

    }

    //----------------
    //////////////////////////////////////////
    /// 
    //////////////////////////////////////////
    public virtual void Teleport(Vector3 newPosition) {
        // Goes through the virtual SetPosition, so subclasses that override positioning also
        // change how teleporting behaves.
        SetPosition(newPosition);
    }
}
