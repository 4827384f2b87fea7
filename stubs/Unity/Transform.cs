// Stand-in for Unity's UnityEngine.Transform: the members the mod calls, not the real library.
// childCount is read outside the stand-ins only by the tests, to see what hangs on a partner's blade.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Local position, rotation and scale under a parent; the world values are composed through
    /// the parents (position = parent's matrix * local position, rotation = parent's rotation *
    /// local rotation, lossyScale = the product of the scales). Reparenting sends the messages a
    /// change of activity brings (World).
    /// </summary>
    public partial class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionValue;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = value.normalized;
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 position
        {
            get => parentValue is null ? localPositionValue : parentValue.TransformPoint(localPositionValue);
            set => localPositionValue = parentValue is null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentValue is null ? localRotationValue : parentValue.rotation * localRotationValue;
            set => localRotationValue = (parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value).normalized;
        }

        public Vector3 lossyScale => parentValue is null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        internal Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
                return parentValue is null ? local : parentValue.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);

        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);

        public void GetPositionAndRotation(out Vector3 position, out Quaternion rotation)
        {
            position = this.position;
            rotation = this.rotation;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        // The mod turns transforms in their own space only.
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            localRotation = localRotationValue * Quaternion.Euler(eulers);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public Transform parent
        {
            get => parentValue;
            set => SetParent(value, true);
        }

        // worldPositionStays keeps the world position, rotation and scale; otherwise the local
        // values stay and the world ones follow the new parent.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            Vector3 s = lossyScale;
            if (!SetParentQuiet(parent, worldPositionStays)) return;
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
                localScaleValue = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
            }
            World.Refresh(gameObject);
        }

        static float Divide(float a, float b) => b == 0f ? a : a / b;

        // Moves the transform in the hierarchy without messages; false when it can't go there.
        internal bool SetParentQuiet(Transform parent, bool worldPositionStays)
        {
            if (parent is null && parentValue is null) return true;
            if (!(parent is null) && (ReferenceEquals(parent, this) || parent.IsChildOf(this))) return false;
            parentValue?.children.Remove(this);
            parentValue = parent;
            parent?.children.Add(this);
            return true;
        }

        public int childCount => children.Count;

        internal Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public int GetSiblingIndex() => parentValue is null ? 0 : parentValue.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentValue is null) return;
            List<Transform> siblings = parentValue.children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        // True for the transform itself too, as in Unity.
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; !(t is null); t = t.parentValue)
            {
                if (ReferenceEquals(t, parent)) return true;
            }
            return false;
        }

        // A direct child by name, or a path of names ("a/b").
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null) return null;
                current = next;
            }
            return current;
        }
    }
}
