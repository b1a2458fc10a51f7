/*
 * Camera image effect. On Awake it builds a material from the given shader and writes two colours,
 * line size, line slant and animation rate into it once. Every rendered frame is then blitted
 * through that material, with the source also bound as "_ColorBuffer". It runs in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class rwMenuCameraBGEffect : MonoBehaviour {

    public Shader cameraBGEffectShader;

    private Material cameraBGEffectMaterial;

    public Color color1 = Color.red;
    public Color color2 = Color.blue;

    public float lineSize = 20.0f;
    public float lineSlant = 0.2f;
    public float wrapsPerSecond = 0.01f;

    public bool bUseLevelColorScheme = true;

    protected virtual void SetOneTimeValues()
    {
        if(cameraBGEffectMaterial)
        {
            // With the flag on and a game manager present, colours 0 and 1 of the scheme replace
            // the inspector colours. All these values are written only from Awake, so later
            // changes never reach the material.
            if(bUseLevelColorScheme && rwPersistantGameManager.Instance)
            {
                rwColorScheme colorScheme = rwPersistantGameManager.Instance.GetColorScheme();

                color1 = colorScheme.GetColor(0);
                color2 = colorScheme.GetColor(1);
            }

            cameraBGEffectMaterial.SetColor("_ColorOne", color1);
            cameraBGEffectMaterial.SetColor("_ColorTwo", color2);
            cameraBGEffectMaterial.SetFloat("_LineSize", lineSize);
            cameraBGEffectMaterial.SetFloat("_LineSlant", lineSlant);
            cameraBGEffectMaterial.SetFloat("_AnimRate", wrapsPerSecond);
        }
    }

    void Awake()
    {
        //create a new material with the given shader
        if(cameraBGEffectShader)
        {
            cameraBGEffectMaterial = new Material(cameraBGEffectShader);
        
            if(cameraBGEffectMaterial)
            {
                // DontSave keeps the runtime material out of saved scenes.
                cameraBGEffectMaterial.hideFlags = HideFlags.DontSave;
                
                SetOneTimeValues();
            }
        }
    }

    // This function is automatically invoked by Unity every time the camera has finished rendering
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // Without a material no blit is performed.
        if (cameraBGEffectMaterial)
        {
            cameraBGEffectMaterial.SetTexture("_ColorBuffer", src);
            Graphics.Blit(src, dest, cameraBGEffectMaterial);
        }
    }
}
