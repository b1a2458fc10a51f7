// Stand-in for the Unity engine: the camera, with real perspective and orthographic projection
// between world, viewport and screen space. Nothing is drawn.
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
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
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

        public int pixelWidth { get { return (int)(rect.width * TargetWidth); } }
        public int pixelHeight { get { return (int)(rect.height * TargetHeight); } }

        // Width over height of the view; a value set here holds until ResetAspect.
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

        public void ResetAspect()
        {
            fixedAspect = 0f;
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

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3((rect.x + position.x * rect.width) * TargetWidth, (rect.y + position.y * rect.height) * TargetHeight, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            float w = rect.width * TargetWidth;
            float h = rect.height * TargetHeight;
            return new Vector3(w > 0f ? (position.x - rect.x * TargetWidth) / w : 0f, h > 0f ? (position.y - rect.y * TargetHeight) / h : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }
    }
}
