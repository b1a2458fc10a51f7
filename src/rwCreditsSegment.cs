/*
 * One credits section: a title rwUIDropText on this object and a vertical list of name texts
 * cloned from nameText. GetTextReferences must run first, because it caches the transform and
 * title and seeds namesList with the template. SetTexts then fills or clones the names. GetTop and
 * GetBottom give the extents that rwCreditsScreen uses to stack sections through Offset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class rwCreditsSegment : MonoBehaviour
{
	private RectTransform rectTransform;
	public rwUIDropText nameText;

	private rwUIDropText titleText;
	private List<rwUIDropText> namesList = new List<rwUIDropText>();

	protected void AddName(string inNameText)
	{
		GameObject newTextObj = Instantiate(nameText.gameObject, transform);
		rwUIDropText name = newTextObj.GetComponent<rwUIDropText>();

		name.ChangeText(inNameText);

		namesList.Add(name);
	}

	public virtual void GetTextReferences()
	{
		rectTransform = GetComponent<RectTransform>();
		titleText = GetComponent<rwUIDropText>();
		titleText.InitDropText();
		if (!nameText)
		{
			nameText = GetComponentInChildren<rwUIDropText>();
		}
		// The template becomes the first name slot, so names[0] reuses it and only later names are
		// cloned.
		namesList.Add(nameText);
	}

	public virtual void SetAnchoredPos(Vector2 anchored)
	{
		titleText.SetAnchor(anchored);
	}

	public virtual void SetUniformScale(float scaleValue)
	{
		titleText.SetUniformScale(scaleValue);
	}

	public virtual void SetTexts(string title, List<string> names, float seperation)
	{
		titleText.ChangeText(title);

		for (int i = 0; i < names.Count; ++i)
		{
			if (i > namesList.Count - 1)
			{
				AddName(names[i]);
			}
			else
			{
				namesList[i].ChangeText(names[i]);
			}

			// Name i is moved down by seperation × i: with 100, the third name sits at -200.
			namesList[i].MovePosition(new Vector2(0, -(seperation * i)));
		}
	}

	public virtual Vector2 GetBottom()
	{
		RectTransform lastNameTransform = namesList[namesList.Count - 1].GetComponent<RectTransform>();

		// Bottom is the last name's anchored position minus its size, offset by this segment's own
		// anchored position.
		return rectTransform.anchoredPosition + (lastNameTransform.anchoredPosition - lastNameTransform.sizeDelta);
	}

	public virtual Vector2 GetTop()
	{
		RectTransform titleTransform = titleText.GetComponent<RectTransform>();

		return rectTransform.anchoredPosition + (titleTransform.anchoredPosition + titleTransform.sizeDelta);
	}

	public virtual void Offset(float offsetDist, rwCreditsSegment previous)
	{
		// Keeps this segment's x and sets y to the previous bottom plus offsetDist, which
		// rwCreditsScreen passes as a negative value.
		Vector2 initialAnchor = previous.GetBottom();
		initialAnchor.x = rectTransform.anchoredPosition.x;
		initialAnchor.y += offsetDist;
		titleText.SetAnchor(initialAnchor);
	}
}
