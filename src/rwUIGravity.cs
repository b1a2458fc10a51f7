using UnityEngine;
using UnityEngine.UI;

public class rwUIGravity : MonoBehaviour
{
    public Vector2 initialGravity;
    public Vector2 acceleration;

    private Vector2 gravity;
    private Text selfText;

	// Use this for initialization
    private void Start()
	{
	    selfText = this.GetComponent<Text>();
	    gravity = initialGravity;
	}
	
	// Update is called once per frame
    private void Update()
	{
        gravity += acceleration * Time.deltaTime;
        selfText.rectTransform.anchoredPosition += gravity * Time.deltaTime;

	}
}
