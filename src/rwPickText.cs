/*
 * Shows one pick's name through the rwUIDropText required on the same object, fetching it lazily
 * so SetPick works on a freshly spawned copy, and removes the pick by destroying the whole object.
 */
using UnityEngine;

[RequireComponent(typeof(rwUIDropText))]
public class rwPickText : MonoBehaviour
{
    private rwUIDropText dropText;
    public void SetPick(string pickName)
    {
        if(!dropText)
        {
            dropText = GetComponent<rwUIDropText>();
        }
        dropText.ChangeText(pickName);
    }
    public void RemovePick()
    {
        GameObject.Destroy(gameObject);
    }
}
