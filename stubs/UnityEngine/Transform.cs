// Part of the Unity engine stand-in: the transform hierarchy with local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 position { get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); } set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); } }
		public Quaternion rotation { get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; } set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; } }
		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Transform root => parentTransform == null ? this : parentTransform.root;
		public int childCount => children.Count;
		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Walks a copy of the children taken when the loop starts, so reparenting inside a foreach
		/// skips nothing. Unity's enumerator reads the live child list by index.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		public Vector3 TransformPoint(Vector3 p) => rotation * Vector3.Scale(lossyScale, p) + position;
		public Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);
		public void Rotate(Vector3 eulerAngles) => localRotation = localRotation * Quaternion.Euler(eulerAngles);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentTransform)) return;
			if (p != null && p.IsChildOf(this))
			{
				Debug.LogError("Can't set the parent of " + name + ": that would make a loop in the hierarchy.");
				return;
			}
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			SiblingList()?.Remove(this);
			parentTransform = p;
			SiblingList()?.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				localScale = p == null ? ws : Divide(ws, p.lossyScale);
			}
			Engine.RefreshTree(gameObject);
		}

		// Scene roots are siblings of each other; an asset root has none.
		internal List<Transform> SiblingList() => parentTransform != null ? parentTransform.children : (gameObject.isAsset ? null : Engine.roots);

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.parentTransform)
			{
				if (ReferenceEquals(t, p)) return true;
			}
			return false;
		}

		// A name or an "a/b" path through direct children, inactive ones included.
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length > 0) current = current == null ? null : current.children.Find(c => c.name == part);
			}
			return current;
		}

		public Transform FindChild(string path) => Find(path);
	}
}
