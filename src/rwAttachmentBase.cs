/*
 * Makes an object follow the rwCharacter it is attached to. AttachToObject looks up the named
 * attach point, registers with it and can parent to it. Each frame, AttachmentUpdate moves an
 * unparented attachment onto that point, copies the chosen rotation axes and rescales it from its
 * starting scale by the character's scale percentage. Once the character is gone, the attachment
 * destroys itself if destroyOnUnattach is set. Setting a character as parent attaches
 * automatically, and both UnattachFromObject and destroy cleanup release the attach point.
 */
using UnityEngine;

public class rwAttachmentBase : rwBase
{
	public string attachementName;
	public rwAttachPoint attachLocation;
	public rwCharacter attachedObject;
	public bool doesAttachmentFallOff;
	public bool canBeThrown;
	public bool isParented;
	public bool matchXRot;
	public bool matchYRot;
	public bool matchZRot;
	public bool scaleWithObject = true;
	public bool destroyOnUnattach = true;
	/// <summary>
	/// Scale captured in OnStart; every rescale starts from this value, so repeated scaling does
	/// not compound.
	/// </summary>
	private Vector3 originalScale;

	// Use this for initialization
	void Start ()
	{
		OnStart();
	}
	
	// Update is called once per frame
	void Update ()
	{
		OnUpdate();
	}
	protected virtual void OnUpdate()
	{
		AttachmentUpdate();
	}
	protected virtual void OnStart()
	{
		GetReferences();

		if (!HasContainedType<rwAttachmentBase>())
		{
			AddContainedObject<rwAttachmentBase>(this);
		}

		originalScale = transform.localScale;
	}

	protected virtual void AttachmentUpdate()
	{
		// Unity's bool conversion is false for both null and a destroyed character.
		if (!attachedObject)
		{
			if (destroyOnUnattach)
			{
				DestroySelf();
			}
			return;
		}
		
		// Parented attachments follow through the transform hierarchy, so only unparented ones
		// copy the point's position.
		if(!isParented  && attachLocation)
		{
			transform.position = attachLocation.transform.position;

			if(matchXRot || matchYRot || matchZRot)
			{
				// Starting from zero angles leaves any unmatched axis at 0; matching only Y on a
				// point at (30, 90, 10) gives (0, 90, 0).
				Vector3 currentRot = Quaternion.identity.eulerAngles;

				if (matchXRot)
				{
					currentRot.x = attachLocation.transform.rotation.eulerAngles.x;
				}
				if (matchYRot)
				{
					currentRot.y = attachLocation.transform.rotation.eulerAngles.y;
				}
				if (matchZRot)
				{
					currentRot.z = attachLocation.transform.rotation.eulerAngles.z;
				}

				transform.rotation = Quaternion.Euler(currentRot);
			}
		}

		if(scaleWithObject)
		{
			// The target scale is compared first, so the transform is written only when the
			// character's scale percentage has changed.
			if (transform.localScale != rwGlobal.ScaleVector(originalScale,attachedObject.GetScalePercentage()))
			{
				transform.localScale = rwGlobal.ScaleVector(originalScale, attachedObject.GetScalePercentage());
			}
		}
	}

    protected override void OnDestroyCleanup()
    {
        base.OnDestroyCleanup();
        transform.SetParent(null);

        if (attachLocation != null)
		    attachLocation.UnattachObject(this);
    }

	public virtual void ResetAttachment()
	{

	}

	public virtual void AttachToObject(rwCharacter obj)
	{
		if(obj.HasAttachPoint(attachementName))
		{
			attachLocation = obj.GetAttachPoint(attachementName);
			attachLocation.AttachObject(this);
			transform.position = attachLocation.transform.position;

			if(isParented)
			{
				transform.SetParent(attachLocation.transform);
			}
		}
		else
		{
			Debug.LogWarningFormat("Could not attach {0} to {1} (No attach point found)", gameObject.name, obj.gameObject.name);
		}

		// This is set even when no attach point exists, so the attachment still tracks the
		// character's lifetime and scale without moving.
		attachedObject = obj;
	}

	public virtual GameObject UnattachFromObject()
	{
		if (attachedObject)
		{
			transform.SetParent(null);
			attachedObject = null;

			if(attachLocation)
			{
				attachLocation.UnattachObject(this);
				attachLocation = null;
			}
		}
		return gameObject;
	}

	public override void SetParent(rwBase parent)
	{
		base.SetParent(parent);

		// Auto-attach needs a non-empty attachementName and a character parent.
		if(attachementName != string.Empty && parent is rwCharacter)
		{
			AttachToObject(parent as rwCharacter);
		}
	}

	public virtual float GetPlayerSpeedMod()
	{
		return 1.0f;
	}

	public string AttachName
	{
		get
		{
			// Drops the part after the last underscore, e.g. "Hat_01" gives "Hat"; the name must
			// contain an underscore, because LastIndexOf returns -1 otherwise and Substring
			// throws.
			return this.name.Substring(0,name.LastIndexOf("_"));
		}
	}
}
