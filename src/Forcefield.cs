/*
 * Marks hit points on a shield mesh for its material, like Forcefield_Mobile but with more slots.
 * Each hit goes into the next slots as a shield-local position with its strength in w; hitCount
 * is how many slots the hit fills, so a stronger ripple can be given more weight. Update fades each
 * strength and sends the live slots to the shader as _Pos_0, _Pos_1 and so on. Hits closer together
 * than ReactSpeed seconds are dropped.
 */
using UnityEngine;

public class Forcefield : MonoBehaviour
{
    Material mat;
    MeshFilter mesh;
    int[] shaderPropsID;
    Vector4[] shaderProps;
    int curProp;
    float curTime;

    [Header("Shield settings:")]
    public int interpolators = 10;
    public float DecaySpeed = 2.0f;
    public float ReactSpeed = 0.1f;
    public GameObject shield;

    void Start()
    {
        if (shield == null)
        {
            shield = gameObject;
        }
        mat = shield.GetComponent<Renderer>().material;
        mesh = shield.GetComponent<MeshFilter>();

        shaderPropsID = new int[interpolators];
        for (int i = 0; i < interpolators; i++)
        {
            shaderPropsID[i] = Shader.PropertyToID("_Pos_" + i.ToString());
        }
        shaderProps = new Vector4[interpolators];
    }

    public void OnHit(Vector3 hitPoint, float hitAlpha = 1.0f, int hitCount = 1)
    {
        if (shaderProps == null || curTime < ReactSpeed)
        {
            return;
        }

        Transform meshTransform = mesh ? mesh.transform : shield.transform;
        Vector4 localHitPoint = meshTransform.InverseTransformPoint(hitPoint);
        localHitPoint.w = Mathf.Clamp(hitAlpha, 0f, 1f);

        int slots = Mathf.Clamp(hitCount, 1, interpolators);
        for (int i = 0; i < slots; i++)
        {
            shaderProps[curProp] = localHitPoint;
            curProp++;
            if (curProp == interpolators)
            {
                curProp = 0;
            }
        }
        curTime = 0f;
    }

    void FadeMask()
    {
        for (int i = 0; i < interpolators; i++)
        {
            if (shaderProps[i].w > 0f)
            {
                shaderProps[i].w = Mathf.Lerp(shaderProps[i].w, -0.0001f, Time.deltaTime * DecaySpeed);
                shaderProps[i].w = Mathf.Clamp(shaderProps[i].w, 0f, 1f);

                mat.SetVector(shaderPropsID[i], shaderProps[i]);
            }
        }
    }

    void Update()
    {
        if (shaderProps == null)
        {
            return;
        }
        curTime += Time.deltaTime;
        FadeMask();
    }
}
