/*
 * Relays collision enter and stay events from this collider to the rwBase found on it or its
 * parents, passing along the other object's rwBase; collisions with objects that have no rwBase
 * are ignored.
 */
using UnityEngine;

public class rwDamagePlane : MonoBehaviour {

    private rwBase baseOwner;
	// Use this for initialization
	void Start () {
        baseOwner = GetComponentInParent<rwBase>();
    }
	
    void OnCollisionEnter(Collision col)
    {
        rwBase asBase = col.gameObject.GetComponent<rwBase>();

        if(asBase == null)
        {
            return;
        }

        baseOwner.SubObjectCollisionEnter(asBase, col);
    }

    void OnCollisionStay(Collision col)
    {
        rwBase asBase = col.gameObject.GetComponent<rwBase>();

        if (asBase == null)
        {
            return;
        }

        baseOwner.SubObjectCollisionStay(asBase, col);
    }

}
