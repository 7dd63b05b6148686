// Stand-in for Unity's API, written for this game's calls: position and rotation in a hierarchy, no scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local;
        Quaternion localTurn = Quaternion.identity;

        public Vector3 localPosition { get { return local; } set { local = value; } }
        public Quaternion localRotation { get { return localTurn; } set { localTurn = value.normalised(); } }
        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public Vector3 position
        {
            get { return parentTransform == null ? local : parentTransform.position + parentTransform.rotation * local; }
            set { local = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localTurn : parentTransform.rotation * localTurn; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value.normalised(); }
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        // Keeps the world pose, as Unity's SetParent does by default.
        public void SetParent(Transform newParent)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = p;
            rotation = r;
        }

        public Transform Find(string childName)
        {
            // Only direct children whose name matches exactly are searched, whereas Unity's Find
            // also accepts a slash-separated path to deeper descendants.
            foreach (Transform child in children)
                if (!child.destroyed && child.name == childName) return child;
            return null;
        }

        public void Translate(Vector3 translation) { position += rotation * translation; }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localTurn * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.magnitude > 1e-6f) rotation = Quaternion.LookRotation(direction);
        }

        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
        /// <summary>
        /// Scale is ignored, so this and InverseTransformPoint apply only position and rotation,
        /// whereas Unity's also apply the transform's scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
