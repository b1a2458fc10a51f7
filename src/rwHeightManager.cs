/*
 * Scrolls a line renderer's material by advancing an offset each frame and feeding it to the
 * shader, and lets callers tint the line.
 */
using UnityEngine;

[RequireComponent (typeof (LineRenderer))]
public class rwHeightManager : MonoBehaviour {
	public LineRenderer heightRenderer;
	
	private float offsetPos = 0.0f;
	public float animRate = 1.0f;

	public GameObject A;
	public GameObject B;
	
	void Start () {
		if (!heightRenderer) {
			heightRenderer = GetComponent<LineRenderer>();
		}
	}
	
	void Update () {
		offsetPos += animRate * rwGameTime.DeltaTime;

		// Keeps the offset in (0, 1].
		if (offsetPos > 1.0f) {
			offsetPos -=1.0f;
		}

		heightRenderer.material.SetFloat("Offset", offsetPos );
	}

	public void SetColor(Color inCol) {
		heightRenderer.material.SetColor("_Color", inCol);
	}
}
