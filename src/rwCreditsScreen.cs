/*
 * Scrolling credits screen. OnStart builds one rwCreditsSegment per section from the Resources
 * JSON "Credits/credits", stacks each one below the previous, and sums totalScrollLength. The
 * layer stays disabled until NotifyAttached hides toHide and enables it. While enabled, OnUpdate
 * auto-scrolls unless recent stick input has paused it. Reaching the end backs out, shows toHide
 * again and unlocks an achievement. CheckNavigation adds manual scrolling and Back/Escape
 * handling.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XInputDotNetPure;

public class rwCreditsScreen : rwUIInputLayer
{
	public float scrollAmt = 0;
	/// <summary>
	/// Seconds left before auto-scroll resumes; stick input resets it to
	/// timeUntilAutoScrollAfterInput.
	/// </summary>
	private float timeUntilAutoScroll = 0;
	private RectTransform creditsTransform;

	public float totalScrollLength = 0;

	public GameObject segmentPrefab;
	[Tooltip("Reference to Parent Canvas (must be set)")]
	public Canvas canvasRef;

	public float namesOffsetFallback = 4;
	public float sectionsOffsetFallback = 10;
	[Range(0,1)]
	public float namesOffsetPercentage = 0.1f;
	[Range(0,1)]
	public float sectionsOffsetPercentage = 0.2f;
	public float autoScrollSpeed = 1;
	public float userScrollSpeed = 90;
	private float timeUntilAutoScrollAfterInput = 1;

	public List<GameObject> toHide = new List<GameObject>();
	public List<rwCreditsSegment> segmentsList = new List<rwCreditsSegment>();

	protected override void OnStart()
	{
		rwPersistanceManager.PlatformServices.SetRichPresence("Main Menu");
		
		creditsTransform = GetComponent<RectTransform>();

		LoadAllCredits();

		// Starts disabled so nothing scrolls until NotifyAttached turns it on.
		enabled = false;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if (CanReceive())
		{
			if (timeUntilAutoScroll <= 0)
			{
				// The clamp makes auto-scroll stop exactly at totalScrollLength, which triggers
				// the back-out check below.
				scrollAmt = Mathf.Clamp(scrollAmt + autoScrollSpeed * rwGameTime.DeltaTime, 0, totalScrollLength);
			}
			else
			{
				timeUntilAutoScroll -= rwGameTime.DeltaTime;
			}

			// The end runs the same path as pressing Back; BackoutPressed disables this component,
			// so this check does not fire again on later frames.
			if (scrollAmt >= totalScrollLength)
			{
				BackoutPressed();
				rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_HOMEWORK);
			}
			UpdatePosition();
		}
	}

	protected void UpdatePosition()
	{
		Vector2 anchPos = creditsTransform.anchoredPosition;
		// Anchored y equals scrollAmt, so the whole credits block moves up as scrollAmt grows.
		anchPos.y = scrollAmt;
		creditsTransform.anchoredPosition = anchPos;
	}

	protected void LoadAllCredits()
	{
		rwAutoResolutionAdjust adj = canvasRef.GetComponent<rwAutoResolutionAdjust>();
		TextAsset worldAsset = Resources.Load("Credits/credits") as TextAsset;

		// Defaults 
		float nameOffsetY = namesOffsetFallback;
		float sectionOffsetY = sectionsOffsetFallback;
		if (canvasRef)
		{
			Vector2 resScale = adj.GetCurrentScalarResolution();
			// Gaps scale with canvas pixel height: on a 1080-pixel canvas with 0.1 and 0.2, names
			// sit 108 apart and sections 216 apart.
			nameOffsetY = canvasRef.pixelRect.size.y * namesOffsetPercentage;
			sectionOffsetY = canvasRef.pixelRect.size.y * sectionsOffsetPercentage;
		}
		
		if (worldAsset)
		{
			JSONNode node = JSON.Parse(worldAsset.text);

			if (node.Count > 0)
			{
				JSONArray sectionsArray = node["credit_sections"].AsArray;
				for (int i = 0; i < sectionsArray.Count; ++i)
				{
					GameObject newSegmentObj = Instantiate(segmentPrefab, transform);
					rwCreditsSegment segment = newSegmentObj.GetComponent<rwCreditsSegment>();
					if (!segment)
					{
						Debug.LogErrorFormat("Segment Prefab '{0}' is invalid", segmentPrefab.name);
						return;
					}

					JSONArray namesArray = sectionsArray[i]["names"].AsArray;
					List<string> names = new List<string>();
					for (int j = 0; j < namesArray.Count; ++j)
					{
						names.Add(namesArray[j]);
					}

					segment.GetTextReferences();
					if (canvasRef)
					{
						Vector2 resScale = adj.GetCurrentScalarResolution();
						// Each title is anchored at the canvas centre in units, then lowered by
						// half the scalar resolution height.
						Vector2 centerAnchor = canvasRef.pixelRect.center / canvasRef.referencePixelsPerUnit;
						centerAnchor.y -= resScale.y / 2;
						segment.SetAnchoredPos(centerAnchor);
					}
					segment.SetTexts(sectionsArray[i]["title"], names, nameOffsetY);

					// Make sure segments dont collide
					if (i != 0)
					{
						// Every section after the first is placed sectionOffsetY below the bottom
						// of the section before it.
						segment.Offset(-sectionOffsetY, segmentsList[segmentsList.Count - 1]);
					}

					segment.SetUniformScale(1);

					segmentsList.Add(segment);
				}
			}
			else
			{
				Debug.LogErrorFormat("Credits: Couldn't Parse Credits JSON");
			}
		}
		else
		{
			Debug.LogErrorFormat("Credits: Couldn't load credits JSON");
		}

		if (canvasRef)
		{
			RectTransform canvasTansform = canvasRef.GetComponent<RectTransform>();

			// Enough so the scroll 'pauses' once last line hits the top
			totalScrollLength += canvasTansform.rect.height * 1.6f;
		}
		
		// add the total length of everything
		totalScrollLength += Mathf.Abs(segmentsList[segmentsList.Count - 1].GetBottom().y - segmentsList[0].GetTop().y);
		// Total length is 1.6 × canvas height, plus the span from the first title's top to the
		// last name's bottom, plus one section gap. For example, 960 + 2000 + 120 = 3080.
		totalScrollLength += sectionOffsetY;
	}

	protected override bool BackoutPressed()
	{
		// Resets to the top so the next visit starts fresh, detaches the layer, and shows the
		// hidden objects again.
		bWantsBackout = true;
		scrollAmt = 0;
		timeUntilAutoScroll = 0;
		UpdatePosition();
		DeactivateAndDetach();
		enabled = false;

		for (int i = 0; i < toHide.Count; ++i)
		{
			toHide[i].SetActive(true);
		}
		return true;
	}

	public override void NotifyAttached()
	{
		base.NotifyAttached();

		for (int i = 0; i < toHide.Count; ++i)
		{
			toHide[i].SetActive(false);
		}
		enabled = true;
	}

	protected override bool CheckNavigation(rwPlayerActions action)
	{
		bool wasNavigated = false;

		if (false == canRecieve)
		{
			return wasNavigated;
		}
		
		// Stick Y moves scrollAmt by userScrollSpeed × axis × frame time, positive forward and
		// negative back. Either direction pauses auto-scroll.
		if (action.Device.GetAxis("Move_Y") > 0)
		{
			scrollAmt += userScrollSpeed * action.Device.GetAxis("Move_Y") * rwGameTime.DeltaTime;
			wasNavigated = true;
			timeUntilAutoScroll = timeUntilAutoScrollAfterInput;
		}
		else if (action.Device.GetAxis("Move_Y") < 0)
		{
			scrollAmt += userScrollSpeed * action.Device.GetAxis("Move_Y") * rwGameTime.DeltaTime;
			wasNavigated = true;
			timeUntilAutoScroll = timeUntilAutoScrollAfterInput;
		}

		if (false == wasNavigated && canRecieve)
		{
			if (action.Device.GetButtonDown("Back") || Input.GetKeyDown(KeyCode.Escape))
			{
				// Back is ignored during the first 0.2 s the layer is active, and on frames where
				// the stick scrolled.
				if (activeTime >= 0.2f && BackoutPressed())
				{
					wasNavigated = true;	
				}
			}
		}

		return wasNavigated;
	}
}
