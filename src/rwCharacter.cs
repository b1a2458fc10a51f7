/*
 * Base behaviour for a character on the field. It runs one-time setup of its spawn effect, audio,
 * animator and optional ground reticle, tracks health with a short ring buffer of damage records,
 * and manages named attach points found among its child objects along with the attachments
 * registered on them. GetReferences does the setup only once, guarded by
 * HasCompletedGetReferences. Every change to attachments ends in RecalculateMods, an empty virtual
 * hook for subclasses. When the character goes away, PreDestroy and ExplodeIntoPeices detach
 * everything first and then clean up the reticle and indicator or turn the meshes into debris.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwCharacter : rwBase {
#region FIELDS #
    //Creation Fields #
    public GameObject characterSpawnEffect;
    /// <summary>
    /// World scale captured during setup; GetScalePercentage divides the current world scale by it.
    /// </summary>
    public Vector3 originalScaleValue;

    public rwAudioController audioController;
    protected Animator characterAnimator;

    //Health Fields
    public float characterHealth;
    [Tooltip("Any damage below this amount will be ignored by this character")]
    public float characterDamageThreshold = 5f;
    /// <summary>
    /// Only SetInvincibility sets this in this class. While it is false, TakeDamage still records
    /// the hit but leaves health unchanged and returns 0.
    /// </summary>
    protected bool canBeDamaged;

    //Attachements
    protected Dictionary<string, rwAttachPoint> attachPoints = new Dictionary<string, rwAttachPoint>();
    /// <summary>
    /// Registry of live attachments, keyed by name. Dictionary.Add throws on a duplicate key, so a
    /// name must not already be registered before it is added.
    /// </summary>
    protected Dictionary<string, rwAttachmentBase> attachements = new Dictionary<string, rwAttachmentBase>();

    public GameObject onExplosionParticleEffectPrefab;

    [Tooltip("If defined, this will be the reticle that shows up underneath the character on the field")]
    public GameObject characterReticlePrefab;
    protected rwCharacterReticle characterReticle;

    //Exploding Parts
    public float explodedPeicesAvg = 5f;
    public float explodedPeicesPlusMinus = 2.75f;

    protected bool bCanPickup = true;

    //Damage Recrods
    protected pcRingBuffer<rwCharacterDamageRecord> damageRecord = new pcRingBuffer<rwCharacterDamageRecord>(10);
    #endregion

    #region Init
    //Base Class
    protected override bool GetReferences(bool bForce = false) {
        // Returns true only on the call that actually performs setup; later calls skip the block
        // and return false.
        bool retVal = false;
        if (!HasCompletedGetReferences) {
            base.GetReferences(bForce);
            retVal = true;
            originalScaleValue = transform.lossyScale;
            // Attach points are collected before anything else can attach to them.
            GetAllAttachPoints();

            //Init Spawn Settings
            characterSpawnEffect = spawnEffect;
            if (characterSpawnEffect)
            {
                SpawnEffectOnObject(characterSpawnEffect, true);
            }

            // Components are only looked up when they were not already assigned.
            if (!audioController) audioController = GetComponent<rwAudioController>();
            if (!characterAnimator) characterAnimator = GetComponentInChildren<Animator>();

            // The reticle is spawned as a separate object that projects from this character.
            // PreDestroy unlinks it and destroys it.
            if (characterReticlePrefab != null) {
                GameObject reticleInst = Instantiate(characterReticlePrefab);
                characterReticle = reticleInst.GetComponent<rwCharacterReticle>();
                characterReticle.SetProjector(this.gameObject);
                characterReticle.SetActive(true);
            }
            PlayClip(rwCueName.SPAWN_SFX);
            AddContainedObject<rwCharacter>(this);

            RecalculateMods(); //not needed, but incase the scaler holder gets messed with by prefab creation
        }
        return retVal;
    }

    /// <summary>
    /// Runs on every TakeDamage call, including hits that change no health.
    /// </summary>
    protected virtual void OnCollidedReticleVFX() {
        if (characterReticle) {
            characterReticle.Bounce();
        }
    }

    protected override void OnDestroyCleanup() {
        base.OnDestroyCleanup();
    }
    #endregion

    #region Damage & Death Stuff
    protected void AddDamageRecord(float dmg, rwBase originator) {
        // The kill flag is read after TakeDamage has already subtracted the damage, so a hit that
        // leaves health at or below zero is logged as a kill. The originator must be non-null
        // because its DamageDealType is read here.
        damageRecord.Add(new rwCharacterDamageRecord(dmg, characterHealth <= 0, originator.DamageDealType));
        if (characterHealth <= 0) {
            rwGameMode.Instance.LogKill(originator, this);
        }
    }
    public rwDamageType LastDamageType() {
        // With no records yet, GENERIC is returned; otherwise the type comes from the record Peek
        // gives back from the ring buffer.
        if (damageRecord.IsEmpty())
            return rwDamageType.GENERIC;

        return damageRecord.Peek().damageType;
    }

    //Accessors
    public override Vector3 GetScalePercentage() {
        // Ratio per axis of current to captured scale, for example an original x of 2 and a
        // current x of 3 gives 1.5.
        Vector3 retVal = Vector3.zero;
        retVal.x = transform.lossyScale.x / originalScaleValue.x;
        retVal.y = transform.lossyScale.y / originalScaleValue.y;
        retVal.z = transform.lossyScale.z / originalScaleValue.z;

        return retVal;
    }

    //Character Specific Code
    public virtual float TakeDamage(float damage, rwBase originator, bool overrideStun = false) {
        // Returns the amount actually applied: the full damage when damageable, otherwise 0. The
        // hit is recorded in both cases.
        OnCollidedReticleVFX(); //Play effect 

        if (canBeDamaged) {
            characterHealth -= damage;
            AddDamageRecord(damage, originator);
            return damage;
        }

        AddDamageRecord(damage, originator);
        return 0;
    }
    #endregion

    #region Attachements
    public bool GetAllAttachPoints() {
        // Clearing first lets a second call rebuild the table from the current children.
        attachPoints.Clear();

        var foundAttachPoints = GetComponentsInChildren<rwAttachPoint>();
        foreach (var attachPoint in foundAttachPoints) {
            // The first point found with a given name wins; later duplicates are skipped with a
            // warning.
            if (attachPoints.ContainsKey(attachPoint.attachPointName)) {
                Debug.LogWarningFormat("{0} already has an attach point {1}", name, attachPoint.attachPointName);
                continue;
            }

            attachPoints.Add(attachPoint.attachPointName, attachPoint);
        }
        return attachPoints.Count > 0;
    }

    public bool HasAttachement(string attachmentName) {
        return attachements.ContainsKey(attachmentName);
    }

    protected void CreateAttachementOnCharacter(string attachementName) {
        // The attachment is spawned at the character's position and then attached. It is
        // registered and mods are recalculated only if it carries an rwAttachmentBase.
        GameObject spawnedAttachement = rwStaticLoading.SpawnItem(attachementName, transform.position);
        if (spawnedAttachement) {
            rwAttachmentBase spawnedAttachementBase = spawnedAttachement.GetComponent<rwAttachmentBase>();
            if (spawnedAttachementBase) {
                spawnedAttachementBase.AttachToObject(this);
                attachements.Add(attachementName, spawnedAttachementBase);
                RecalculateMods();
            }
            else {
                Debug.LogWarningFormat("Created visual attachement {0} was not an actual attachement", attachementName);
            }
        }
        else {
            Debug.LogWarningFormat("Could not create {0}", attachementName);
        }
    }

    public void AttatchToCharacter(rwAttachmentBase attachment) {
        if (attachment){
            attachment.AttachToObject(this);
            // The key is the attachment's own attachementName, not a name passed by the caller.
            attachements.Add(attachment.attachementName, attachment);
            RecalculateMods();
        }
        else {
            Debug.LogError("Failed to attached to character: Attachment was null");
        }
    }

    public override void Suspend(bool bSuspend) {
        // base.Suspend runs first, so IsSuspended already reflects the new state; speed 0 freezes
        // the animator and 1 restores normal playback.
        base.Suspend(bSuspend);
        if (IsSuspended && characterAnimator != null){
            characterAnimator.speed = 0;
        }
        else if (!IsSuspended && characterAnimator != null){
            characterAnimator.speed = 1f;
        }
    }

    public void PlayClip(rwCueName name, float delay = 0){
        rwAudioMaster.PlayClip(name, this);
    }

    //Visual Attachements
    public void RemoveAttachment(string attachmentName) {
        // Every attach point is searched, so each point holding an attachment with this name has
        // it detached, unregistered and destroyed. Mods are recalculated even if nothing matched.
        foreach (KeyValuePair<string, rwAttachPoint> attachPoint in attachPoints)
        {
            rwAttachmentBase attachment = attachPoint.Value.GetAttachment(attachmentName);
            if (attachment) {
                attachment.UnattachFromObject();
                attachements.Remove(attachmentName);
                attachPoint.Value.UnattachObject(attachment);
                attachment.DestroySelf();

            }
        }
        RecalculateMods();
    }

    public void AddAttachment(string attachmentName) {
        // Only attach points are searched, not the attachements dictionary. The name serves both
        // as the spawn key and as the registry key.
        bool bHasAttach = false;
        //Search Attach Points for Attachments
        foreach (KeyValuePair<string, rwAttachPoint> attachPoint in attachPoints)
        {
            rwAttachmentBase attachment = attachPoint.Value.GetAttachment(attachmentName);
            if (attachment) {
                bHasAttach = true;
            }
        }
        //IF not found, attach it.
        if (!bHasAttach) {
            CreateAttachementOnCharacter(attachmentName);
        }
    }

    public bool HasAttachPoint(string attachName) {
        return attachPoints.ContainsKey(attachName);
    }

    public rwAttachPoint GetAttachPoint(string attachName) {
        if (attachPoints.ContainsKey(attachName)) {
            return attachPoints[attachName];
        }
        // Callers get null and a warning when the name is unknown.
        Debug.LogWarningFormat("Object {0} doesn't have an attach point named {1}", gameObject.name, attachName);
        return null;
    }

    //Get a scaler to reflect the scales of this character.
    public virtual void RecalculateMods() {

    }

    //Callbacks
    public void SpawnEffectOnObject(GameObject effectPrefab, bool parented) {
        // The effect comes from the VFX pool and always faces the main camera. When parented,
        // SetParent with true keeps its world position.
        GameObject inst = rwStaticLoading.InstantiateInPool(rwPoolType.VFX, effectPrefab, transform.position, Quaternion.identity);
        rwAlwaysLookAt lookController = inst.AddComponent<rwAlwaysLookAt>();
        lookController.target = rwCamera.MainCamera.transform;
        if (parented) {
            inst.transform.SetParent(transform, true);
        }
    }

    public void RemoveAllAttachments() {
        foreach (KeyValuePair<string, rwAttachPoint> attachPoint in attachPoints) {
            // Each point clears its own attachments, then the registry is emptied in a single
            // step.
            attachPoint.Value.RemoveAllAttachments();
        }
        attachements.Clear();
        RecalculateMods();
    }
    #endregion

    #region Death Spasms 
    //Tell the attachments this object is about to get destroyed.
    protected override void PreDestroy() {
        // Attachments are removed before base.PreDestroy runs. The reticle is not a child of this
        // object, so it is unlinked and destroyed explicitly.
        RemoveAllAttachments();

        if (characterReticle != null) {
            characterReticle.SetProjector(null);
            GameObject.Destroy(characterReticle.gameObject);
        }

        if (hasPosIndicator) {
            // The indicator is unlinked so it stops following this character; the cached flag is
            // cleared with it.
            positionIndicator.ClearLinkedTranslator();
            positionIndicator = null;
            hasPosIndicator = false;
        }

        base.PreDestroy();
    }

    public void ExplodeIntoPeices(GameObject baseObj) {
        RemoveAllAttachments();
        if (onExplosionParticleEffectPrefab != null) {
            // The burst effect is placed one unit above the character.
            rwStaticLoading.InstantiateInPool(rwPoolType.VFX, onExplosionParticleEffectPrefab, transform.position + Vector3.up, transform.rotation);
        }
        //Stop all other particles
        ParticleSystem[] particles = baseObj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++) {
            // Particle systems are stopped and their components removed so they do not travel with
            // the loose pieces.
            particles[i].Stop();
            Destroy(particles[i]);
        }

        MeshRenderer[] renderers = baseObj.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renderers.Length; ++i) {
            //Avoid the Eyes because its weirdly owned by this script.
            if (renderers[i].GetComponent<rwEyeBlink>() != null)
                continue;

            // Each mesh is unparented in place, keeping its world position, and becomes a
            // standalone physics piece on the Debris layer.
            renderers[i].transform.SetParent(null);
            renderers[i].gameObject.layer = LayerMask.NameToLayer("Debris");
            renderers[i].gameObject.AddComponent<Rigidbody>();
            MeshCollider pieceCollider = renderers[i].gameObject.AddComponent<MeshCollider>();
            pieceCollider.inflateMesh = true;
            // Unity only simulates mesh colliders on non-kinematic rigidbodies when they are
            // convex.
            pieceCollider.convex = true;

            rwLimitedLifepsan limitedChild = renderers[i].gameObject.AddComponent<rwLimitedLifepsan>();
            limitedChild.SetLifeSpan(explodedPeicesAvg + Random.Range(-explodedPeicesPlusMinus, explodedPeicesPlusMinus));
            limitedChild.SetUpDefaultBlink();
        }
    }
    #endregion

    #region Statistics Stuff
    public void IncrementLifeTime() {
        // Frame time accumulates and each full second moves into secondsAlive while the remainder
        // carries over. For example, 0.7 plus 0.5 gives 1.2, which counts one second and keeps
        // 0.2. At most one second is counted per call.
        secondsAccumulated += Time.deltaTime;
        if (secondsAccumulated >= 1f) {
            secondsAccumulated -= 1;
            secondsAlive++;
        }
    }

    private float secondsAccumulated = 0;
    private int secondsAlive = 0;
    #endregion

    public int GetSecondsAlive() {
        return secondsAlive;
    }
    #region PickUps

    public virtual GameObject Drop(Vector3 releaseForce, bool characterInitiated = false) {
        // Drops nothing here; subclasses return the released object.
        return null;
    }

    public virtual bool CanPickup() {
        return bCanPickup;
    }
    public virtual void SetCanPickup(bool canPickup) {
        bCanPickup = canPickup;
    }

    public override void OnSpawn() {
        base.OnSpawn();
        // Reactivates the object when it is reused from an inactive state.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
    }
    #endregion
    #region SPECIALCAPABILITIES
    protected rwPositionUILoc positionIndicator;
    protected bool hasPosIndicator;
    public virtual void SetUIPositionIndicator(rwPositionUILoc posIndicator) {
        positionIndicator = posIndicator;
        // The null check is cached as a flag, and PreDestroy tests that flag.
        hasPosIndicator = positionIndicator != null;
    }

    public virtual void SetInvincibility(bool isInvincible) {
        canBeDamaged = !isInvincible;
    }

    #endregion
}
