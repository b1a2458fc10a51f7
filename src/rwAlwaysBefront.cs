using UnityEngine;

public class rwAlwaysBefront : MonoBehaviour
{
    private RectTransform ourRect;

    // Use this for initialization
    void Start()
    {
        ourRect = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        ourRect.SetAsLastSibling();
    }
}
