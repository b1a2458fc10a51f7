/*
 * Draws fur as stacked shells: every frame it issues Layers draws of the mesh, each with a
 * property block whose length, cutoff, gravity and wind scale with the ratio n/Layers. A random
 * timer picks either a gust or calm, and the current wind eases toward that target. It runs in
 * edit mode too, so shells show in the scene view.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FurShaderControllerV1 : MonoBehaviour
{
    public Material FurMaterial;
    [Range(1, 60)]
    public int Layers;
    public float Length;
    public float CutOff;

    [Range(0.001f,1f)]
    public float BaseTextureCutoff;
    [Range(0f,4f)]
    public float SelfShadow;
    [Range(0f,0.5f)]
    public float WindStrength;
    [Range(0f,1f)]
    public float WindPulse;
    [Range(-0.5f,0.5f)]
    public float GravityStrength;
    public float WindSpeed;
    private Vector3 CurrentWindPos;
    private Vector3 TargetWindPos; 
    private float WindTime=0;
    private float NextWind;
    public Mesh Mesh;
    public MaterialPropertyBlock MaterialBlock;
    public bool ReceiveShadows;

    public UnityEngine.Rendering.ShadowCastingMode CastShadows;

    void Awake() 
    {
        if(Mesh == null)
        {
            Mesh = GetComponent<MeshFilter>().sharedMesh;
        }
        FurMaterial = GetComponent<Renderer>().sharedMaterial;
        MaterialBlock = new MaterialPropertyBlock();
        GetComponent<Renderer>().GetPropertyBlock(MaterialBlock); 
        WindTime = 0;
        // The first wait falls in the upper half of WindPulse, and the starting target is a gust.
        NextWind = Random.Range(WindPulse * .5f,WindPulse);
        CurrentWindPos = Vector3.zero;
        TargetWindPos = Random.insideUnitSphere * WindStrength;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(Layers < 0)
        {
            Layers = 0;
        }
        
        WindTime += Time.deltaTime;

        if(WindTime > NextWind)
        {
            WindTime = 0;
            // Waits above WindPulse/2 set a random gust and the rest set calm, about half each.
            // With WindPulse 0 the wait is 0, so the timer fires every frame and the target stays
            // zero.
            NextWind = Random.Range(0f,WindPulse);
            if(NextWind > WindPulse * .5f)
            {
                TargetWindPos = Random.insideUnitSphere * WindStrength;
            }
            else
            {
                TargetWindPos = Vector3.zero;
            }
        }    

        // Frame-rate-scaled easing: with WindSpeed 2 at 60 fps the wind closes about 3% of the gap
        // each frame.
        CurrentWindPos = Vector3.Lerp(CurrentWindPos, TargetWindPos,Time.deltaTime * WindSpeed);


        for(int n = 0; n < Layers; n++)
        {
            // If Mesh or the block is null, all three are re-read from the components, which also
            // replaces an inspector-assigned Mesh.
            if(Mesh == null || MaterialBlock == null)
            {
                Mesh = GetComponent<MeshFilter>().sharedMesh;
                FurMaterial = GetComponent<Renderer>().sharedMaterial;
                MaterialBlock = new MaterialPropertyBlock();
                GetComponent<Renderer>().GetPropertyBlock(MaterialBlock); 
            }

            // The ratio n/Layers runs from 0 up to, but not including, 1. With Layers 4 it is 0,
            // 0.25, 0.5 and 0.75, so the outermost shell never gets full Length, gravity or wind.
            if (Mesh != null && MaterialBlock != null)
            {
                // Fur Length
                MaterialBlock.SetFloat("_FurLength", Mathf.Lerp(0,Length, (float)n / (float)Layers));
                // Fur Cutoff
                MaterialBlock.SetFloat("_CutOff", Mathf.Lerp(CutOff, 1,(float)n / (float)Layers));
                // Fur Layer Ratio
                MaterialBlock.SetFloat("_Layer",(float)n / (float)Layers);
                // Self Shadow
                MaterialBlock.SetFloat("_FurShadow", SelfShadow);
                // Mix with albedo 
                MaterialBlock.SetFloat("_FurBlend", BaseTextureCutoff);
                // Gravity 
                MaterialBlock.SetFloat("_Gravity", Mathf.Lerp(0f,GravityStrength, (float)n / (float)Layers));
                // Wind Intensity 
                Vector4 WindVector = new Vector4(CurrentWindPos.x,CurrentWindPos.y,CurrentWindPos.z,1f);
                MaterialBlock.SetVector("_Wind", Vector4.Lerp(Vector4.zero,WindVector,(float)n / (float)Layers));

                // A null camera makes every camera draw the shell; draws are queued per frame, so
                // they stop when Update stops.
                Graphics.DrawMesh(Mesh,transform.localToWorldMatrix, FurMaterial, 0,  
                    null, 0, MaterialBlock,  CastShadows,ReceiveShadows );

            }
        }
    }
}
