/*
 * Marks hit points on a shield mesh for its material. Each hit goes into one of six slots as a
 * shield-local position with its strength in w. Update fades each strength and sends the live
 * slots to the shader. Start must run first, since OnHit writes into the arrays it creates.
 */
using UnityEngine;

[AddComponentMenu("AlteDex/Force Field/Force Field")]

public class Forcefield_Mobile : MonoBehaviour
{
    Material mat;
    MeshFilter mesh;
    int[] shaderPropsID;
    Vector4[] shaderProps;
    /// <summary>
    /// Next slot to write; it wraps to 0, so the seventh accepted hit overwrites the first.
    /// </summary>
    int curProp;
    /// <summary>
    /// Seconds since the last accepted hit; it starts at 0, so hits within ReactSpeed seconds after
    /// Start are dropped.
    /// </summary>
    float curTime;
    int interpolators = 6;

    [Header("Shield settings:")]
    public float DecaySpeed = 2.0f;
    public float ReactSpeed = 0.1f;
    public GameObject shield;

    [Header("Collision events:")]
    public bool CollisionEnter = false;

    public bool FixNonUniformScale = false;

    void Start()
    {
        // Reading .material gives this renderer its own material instance, so hit marks do not
        // spread to other objects sharing the asset.
        mat = shield.GetComponent<Renderer>().material;
        mesh = shield.GetComponent<MeshFilter>();

        shaderPropsID = new int[interpolators];

        for(int i = 0; i < interpolators; i++)
        {
            shaderPropsID[i] = Shader.PropertyToID("_Pos_" + i.ToString());
        }

        shaderProps = new Vector4[interpolators];
    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        if(CollisionEnter == true)
        {
            foreach (ContactPoint contact in collisionInfo.contacts)
            {
                OnHit(contact.point);
            }
        }
    }

    public void OnHit(Vector3 hitPoint, float hitAlpha = 1.0f)
    {
        if(curTime >= ReactSpeed)
        {
            Vector4 localHitPoint = mesh.transform.InverseTransformPoint(hitPoint);

            localHitPoint.w = Mathf.Clamp(hitAlpha, 0f, 1f);

            shaderProps[curProp] = localHitPoint;

            if (FixNonUniformScale == true)
            {
                if ((Mathf.Approximately(transform.lossyScale.x, transform.lossyScale.y) == false) || 
                   (Mathf.Approximately(transform.lossyScale.y, transform.lossyScale.z) == false) ||
                   (Mathf.Approximately(transform.lossyScale.y, transform.lossyScale.z) == false))
                {
                    shaderProps[curProp].x *= transform.lossyScale.x;
                    shaderProps[curProp].y *= transform.lossyScale.y;
                    shaderProps[curProp].z *= transform.lossyScale.z;
                }
            }

            curTime = 0f;
            curProp++;
            
            if(curProp == interpolators)
                curProp = 0;
        }
    }

    void FadeMask()
    {
        for(int i = 0; i < interpolators; i++)
        {
            if(shaderProps[i].w > 0f)
            {
                // Easing toward just below zero lets w reach exactly 0 after the clamp, which ends
                // updates for the slot. For example, DecaySpeed 2 at 60 fps gives t≈0.033, taking
                // w from 1 to about 0.967.
                shaderProps[i].w = Mathf.Lerp(shaderProps[i].w, -0.0001f, Time.deltaTime * DecaySpeed);
                shaderProps[i].w = Mathf.Clamp(shaderProps[i].w, 0f, 1f);

                mat.SetVector(shaderPropsID[i], shaderProps[i]);
            }
        }
    }

    void Update() 
    {
        curTime += Time.deltaTime;
        FadeMask();
    }
}
