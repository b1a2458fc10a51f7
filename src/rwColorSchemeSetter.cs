/*
 * Tints one material of the renderer on its object. SetColor(colour, slot) sets the colour of the
 * material in that slot of the renderer's material list; slots the renderer does not have are
 * ignored.
 */
using UnityEngine;

public class rwColorSchemeSetter : MonoBehaviour
{
    public Renderer targetRenderer;

    public void SetColor(Color color, int slot)
    {
        if (targetRenderer == null)
        {
            targetRenderer = GetComponent<Renderer>();
        }
        if (targetRenderer == null)
        {
            return;
        }

        Material[] mats = targetRenderer.materials;
        if (slot >= 0 && slot < mats.Length)
        {
            mats[slot].color = color;
            targetRenderer.materials = mats;
        }
    }
}
