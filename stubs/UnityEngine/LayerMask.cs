// Stand-in for the Unity engine: LayerMask and the project's layer table (layers 0-5 are the
// engine's own, 8 and up the project's).
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast";
            names[4] = "Water"; names[5] = "UI";
            names[8] = "FieldLayer"; names[9] = "Debris";
        }

        public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
    }
}
