// Stand-in for the Unity engine: Transform, the parent/child tree with local and world position,
// rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component
    {
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        protected Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        /// <summary>
        /// Scales are multiplied axis by axis up the parent chain, and parent rotations are
        /// ignored. Unity derives lossyScale from the world matrix, so the two give different
        /// results under a rotated parent with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return m_Parent == null ? q : m_Parent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            return DivideScale(Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition), m_LocalScale);
        }
        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 q = m_LocalRotation * Vector3.Scale(m_LocalScale, v);
            return m_Parent == null ? q : m_Parent.TransformVector(q);
        }

        static Vector3 DivideScale(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        // Tree.
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (t == other) return true;
            return false;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a transform a child of itself or of its own child.");
                return;
            }
            GameObject go = gameObject;
            bool wasLive = go.IsLive && go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            SceneManagement.SceneData oldScene = go.SceneData;

            if (m_Parent != null) m_Parent.children.Remove(this);
            else if (oldScene != null) oldScene.roots.Remove(go);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            else
            {
                go.ownScene = oldScene;
                if (oldScene != null) oldScene.roots.Add(go);
            }

            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_LocalScale = p == null ? scale : DivideScale(scale, p.lossyScale);
            }
            Engine.ActivityChanged(go, wasLive);
        }

        List<Transform> Siblings()
        {
            if (m_Parent != null) return m_Parent.children;
            SceneManagement.SceneData s = gameObject.ownScene;
            if (s == null) return null;
            List<Transform> list = new List<Transform>();
            foreach (GameObject g in s.roots) list.Add(g.transform);
            return list;
        }
        public int GetSiblingIndex() { List<Transform> s = Siblings(); return s == null ? 0 : s.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (m_Parent != null)
            {
                m_Parent.children.Remove(this);
                m_Parent.children.Insert(Mathf.Clamp(index, 0, m_Parent.children.Count), this);
            }
            else if (gameObject.ownScene != null)
            {
                List<GameObject> roots = gameObject.ownScene.roots;
                roots.Remove(gameObject);
                roots.Insert(Mathf.Clamp(index, 0, roots.Count), gameObject);
            }
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        // Copies the local placement of another transform (used when copying an object).
        internal virtual void CopyFrom(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition;
            m_LocalRotation = src.m_LocalRotation;
            m_LocalScale = src.m_LocalScale;
        }

        // Takes the place of another transform on the same object (a Transform turned RectTransform).
        internal void TakeOver(Transform old)
        {
            CopyFrom(old);
            m_Parent = old.m_Parent;
            if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(old)] = this;
            foreach (Transform child in old.children) { child.m_Parent = this; children.Add(child); }
            old.children.Clear();
            old.m_Parent = null;
        }
    }
}
