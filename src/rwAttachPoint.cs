/*
 * A named spot on a character that attachments are fixed to. An attachment whose name matches
 * attachPointName registers here through AttachObject and leaves through UnattachObject.
 * RemoveAllAttachments detaches and destroys everything attached.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwAttachPoint : MonoBehaviour
{
    public string attachPointName;
    public List<rwAttachmentBase> attachedObjects = new List<rwAttachmentBase>();

    public void AttachObject(rwAttachmentBase attachment)
    {
        if (attachment && !attachedObjects.Contains(attachment))
        {
            attachedObjects.Add(attachment);
        }
    }

    public void UnattachObject(rwAttachmentBase attachment)
    {
        attachedObjects.Remove(attachment);
    }

    public rwAttachmentBase GetAttachment(string attachmentName)
    {
        for (int i = 0; i < attachedObjects.Count; ++i)
        {
            if (attachedObjects[i] && attachedObjects[i].attachementName == attachmentName)
            {
                return attachedObjects[i];
            }
        }
        return null;
    }

    public void RemoveAllAttachments()
    {
        List<rwAttachmentBase> toRemove = new List<rwAttachmentBase>(attachedObjects);
        attachedObjects.Clear();
        for (int i = 0; i < toRemove.Count; ++i)
        {
            if (toRemove[i])
            {
                toRemove[i].UnattachFromObject();
                toRemove[i].DestroySelf();
            }
        }
    }
}
