/*
 * Holds an ordered list of child curve points and evaluates a smooth path through them by repeated
 * interpolation. Each lookup copies the points' positions and rotations, then lerps and slerps
 * neighbouring pairs at the same t until one remains. It caches that position, rotation and t in
 * shared fields, which GetPositionAt and GetRotationAt both read, so a rotation lookup right after
 * a position lookup at the same t reuses the work. Editor methods add, insert and remove point
 * objects under this transform and keep child order matching the list, while OnDrawGizmos samples
 * the path to draw it.
 */
using UnityEngine;
using System.Collections.Generic;

public class pcCurve : MonoBehaviour
{
	public float m_editorExampleTime = 0f;

	public float m_createPointDistance = 10f;
	public int m_gizmoSegmentsPer = 10;
	/// <summary>
	/// Running counter for new point names; OnDrawGizmos seeds it with the point count when it is
	/// zero, so names continue after the existing points.
	/// </summary>
	int m_gizmoPointIndex = 0;

	public float m_curveDuration = 1.0f;

	public Color m_splineColor = Color.cyan;
	public Color m_guideColor = Color.magenta;	

	public List<pcCurvePoint> m_points = new List<pcCurvePoint>();
	
	/// <summary>
	/// Cache of the last evaluated t and its result; -1 lies outside the clamped range, so the
	/// first lookup always computes.
	/// </summary>
	protected float m_lastT = -1.0f;
	protected Vector3 m_lastTPosition = Vector3.zero;
	protected Quaternion m_lastTRotation = Quaternion.identity;
	// where the curve stood for that result: a moved curve computes again
	protected Vector3 m_lastCurvePosition = Vector3.zero;
	protected Quaternion m_lastCurveRotation = Quaternion.identity;

	
	// Drawing the gizmo curve
	void OnDrawGizmos()
	{
		if( m_gizmoPointIndex == 0 )
		{
			m_gizmoPointIndex = m_points.Count;
		}

		for(int i = 0; i < m_points.Count; i++)
		{
			m_points[i].DrawGizmos();

			Gizmos.color = m_guideColor;

			if(i > 0)
			{
				Gizmos.DrawLine(m_points[i-1].Pos, m_points[i].Pos);
			}
		}

		// With 10 segments per point and 3 points, the path is drawn as 30 lines: 0 to 1/30, then
		// 1/30 to 2/30, and so on up to 1.
		int numberOfIterations = m_gizmoSegmentsPer * m_points.Count;		

		for(int i = 1; i <= numberOfIterations; i++)
		{
			float currentI = (float)(i);
			float allIter = (float)(numberOfIterations);

			float curStep = (currentI-1) / allIter;
			float nextStep = (currentI) / allIter;

			Gizmos.color = m_splineColor;
			
			Gizmos.DrawLine(GetPositionAt(curStep), GetPositionAt(nextStep));

            Gizmos.DrawWireSphere(GetPositionAt(nextStep), 0.05f);

			Gizmos.color = Color.blue;
			Gizmos.DrawRay(new Ray(GetPositionAt(nextStep), GetRotationAt(nextStep)*Vector3.forward));
			
			Gizmos.color = Color.green;
			Gizmos.DrawRay(new Ray(GetPositionAt(nextStep), GetRotationAt(nextStep)*Vector3.up));
			
			Gizmos.color = Color.red;
			Gizmos.DrawRay(new Ray(GetPositionAt(nextStep), GetRotationAt(nextStep)*Vector3.right));
		}

		Gizmos.color = Color.grey;
		// SetExampleTime stores duration times t, so dividing by m_curveDuration gives back the t
		// in [0,1] for the grey marker.
		Gizmos.DrawSphere(GetPositionAt(m_editorExampleTime/m_curveDuration), 0.4f);
		Gizmos.DrawRay(new Ray(GetPositionAt(m_editorExampleTime/m_curveDuration),
		                       GetRotationAt(m_editorExampleTime/m_curveDuration)*Vector3.forward));
	}

	/// <summary>
	/// Makes each point's sibling order in the hierarchy follow its list index.
	/// </summary>
	protected void VanityReorderChildren()
	{
		for( int i = 0; i < m_points.Count; i++ )
		{
			m_points[i].transform.SetSiblingIndex(i);
		}
	}

	protected virtual void Calculate(float t)
	{
		t = Mathf.Clamp(t, 0f, 1f);

		// Skipped when t and the curve's pose equal the cached ones and when there are no points,
		// so the cache then keeps its previous result.
		if( (t != m_lastT || transform.position != m_lastCurvePosition || transform.rotation != m_lastCurveRotation) && m_points.Count > 0)
		{
			m_lastCurvePosition = transform.position;
			m_lastCurveRotation = transform.rotation;
			List<Vector3> tmpPoints = new List<Vector3>();
			List<Quaternion> tmpRots = new List<Quaternion>();

			for( int i = 0; i < m_points.Count; i++ )
			{
				tmpPoints.Add(m_points[i].Pos);
				tmpRots.Add(m_points[i].Rot);
			}

			CalculateAll(tmpPoints, tmpRots, t);
		}
	}
	
	/// <summary>
	/// Each pass replaces n points with n-1 blends of neighbours at t and recurses until one
	/// remains, giving a Bezier curve with the points as control points; for P0, P1, P2 at t = 0.5
	/// the result is 0.25 P0 + 0.5 P1 + 0.25 P2, and rotations are blended the same way with Slerp.
	/// </summary>
	void CalculateAll(List<Vector3> inPoints, List<Quaternion> inRots, float t)
	{
		if(inPoints.Count == 1)
		{
			// Only here is m_lastT set, once the result is known.
			m_lastT = t;
			m_lastTPosition = inPoints[0];
			m_lastTRotation = inRots[0];
			return;
		}
		
		List<Vector3> tempPts = new List<Vector3>();
		List<Quaternion> tempRots = new List<Quaternion>();

		for(int i = 1; i < inPoints.Count; i++)
		{
			tempPts.Add( inPoints[i-1] + (inPoints[i] - inPoints[i-1]) * t );
			tempRots.Add( Quaternion.Slerp(inRots[i-1], inRots[i], t) );
		}
		
		CalculateAll(tempPts, tempRots, t);
	}


	public void AddPoint()
	{
		pcCurvePoint thePoint = GetLastPoint();

		if( thePoint )
		{
			AddPointAfter(thePoint);
		}
		else
		{
			AddPointNew();
		}
		
	}

	public void RemovePoint()
	{
		pcCurvePoint lp = GetLastPoint();
		// The point leaves the list at once; in play Destroy removes its object at frame end, outside
		// play it goes at once.
		m_points.Remove(lp);
		if( Application.isPlaying )
			Destroy(lp.gameObject);
		else
			DestroyImmediate(lp.gameObject);
	}

	public void ClearPoints()
	{
		if( m_points.Count == 0 )
			return;

		// Each call removes the current last point, so looping Count times empties the list.
		for( int i = m_points.Count-1; i >= 0; i-- )
		{
			RemovePoint();
		}
	}

	public void AddPointAfter(pcCurvePoint selected)
	{
		pcCurvePoint theSelected = selected;
		// A point not in the list gives -1 here, so the new point is inserted at the front.
		int selectedIndex = m_points.IndexOf(theSelected);

		if( theSelected )
		{			
			pcCurvePoint newLast = new GameObject(""+string.Format("point_{0}", m_gizmoPointIndex++)).AddComponent<pcCurvePoint>();
			// Placed m_createPointDistance units along the selected point's forward axis.
			newLast.Pos = theSelected.Pos + (theSelected.Forward*m_createPointDistance);
			newLast.transform.parent = transform;
			
			newLast.SetCurveReference(this);


			// Appends when the selected point is last, otherwise inserts right after it.
			if(selectedIndex+1 >= m_points.Count)
			{
				m_points.Add(newLast);
			}
			else
			{
				Debug.LogFormat("inserting {0} at {1}", newLast.name, selectedIndex+1);
				m_points.Insert(selectedIndex+1, newLast);
			}
		}

		VanityReorderChildren();
	}

	public void AddPointNew()
	{
		pcCurvePoint newPoint = new GameObject(""+string.Format("point_{0}", m_gizmoPointIndex++)).AddComponent<pcCurvePoint>();
		// The first point starts at the curve object's own position.
		newPoint.Pos = transform.position;
		
		newPoint.transform.parent = transform;
		newPoint.SetCurveReference(this);
		m_points.Add(newPoint);

		VanityReorderChildren();
	}

	public void RemovePoint(pcCurvePoint toRemove)
	{
		if( m_points.Contains(toRemove) )
		{
			m_points.Remove(toRemove);
			// Unlike RemovePoint() in play, this destroys the object at once.
			DestroyImmediate(toRemove.gameObject);
		}
	}

	public void SetExampleTime(float t)
	{
		m_editorExampleTime = m_curveDuration * t;
	}

	public pcCurvePoint GetLastPoint()
	{
		if( m_points.Count == 0)
			return null;

		return m_points[m_points.Count-1];
	}
		
	//Returns the world position of the first point on the path
	public Vector3 GetOriginPoint()
	{
		if( m_points.Count == 0 )
		{
			// Without points, the curve object's position serves as the origin.
			return gameObject.transform.position;
		}

		return m_points[0].Pos;
	}

	public Vector3 GetPositionAt(float t)
	{
		Calculate(t);
		return m_lastTPosition;
	}

	public Quaternion GetRotationAt(float t)
	{
		Calculate(t);
		return m_lastTRotation;
	}
	
}
