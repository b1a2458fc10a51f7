/*
 * Marks one control point of a curve, exposing its transform's position, forward axis and rotation
 * for the curve's maths, and drawing a sphere with its local axes as gizmos.
 */
using UnityEngine;

public class pcCurvePoint : MonoBehaviour
{
	pcCurve m_parentCurve;

	public pcCurve ParentCurve
	{
		get {
			if( m_parentCurve )
			{
				return m_parentCurve;
			}
			else
			{
				// Without a set reference, falls back to the pcCurve on the parent object.
				return transform.parent.gameObject.GetComponent<pcCurve>();
			}
		}
	}

	public void DrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawSphere(Pos, 0.2f);
		
		Gizmos.color = Color.blue;
		Gizmos.DrawRay(new Ray(Pos, Forward));
		
		Gizmos.color = Color.green;
		Gizmos.DrawRay(new Ray(Pos, transform.up));
		
		Gizmos.color = Color.red;
		Gizmos.DrawRay(new Ray(Pos, transform.right));
	}

	public void SetCurveReference(pcCurve curve)
	{
		m_parentCurve = curve;
	}

	//transform overrides
	public Vector3 Pos
	{
		get { return transform.position; }
		set { transform.position = value; }
	}
	public Vector3 Forward
	{
		get { return transform.forward; }
	}
	public Quaternion Rot
	{
		get { return transform.rotation; }
	}
}
