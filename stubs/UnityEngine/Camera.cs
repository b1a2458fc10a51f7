// Stand-in for the Unity engine: the camera, with real perspective and orthographic projection
// from world to viewport space. Nothing is drawn.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;
        [SerializeField] float fixedAspect;

        // The first enabled camera tagged MainCamera on an active object, or null.
        public static Camera main
        {
            get
            {
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // Width over height of the view; a value set here holds.
        public float aspect
        {
            get
            {
                if (fixedAspect > 0f) return fixedAspect;
                float h = rect.height * TargetHeight;
                return h > 0f ? rect.width * TargetWidth / h : 1f;
            }
            set { fixedAspect = value; }
        }

        // Half sizes of the view at depth 1 (perspective) or overall (orthographic).
        float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * aspect;
            if (halfHeight == 0f || halfWidth == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }
    }
}
