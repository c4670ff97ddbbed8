// Stand-in for Unity's UnityEngine.Transform: parent/children, local and world position, rotation, scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[NonSerialized] private Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		private Vector3 localPos = Vector3.zero;
		private Quaternion localRot = Quaternion.identity;
		private Vector3 localScl = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			// Unlike Unity, which keeps the world position, rotation and scale when parent is
			// assigned, this stub keeps the local values, so the world pose follows the new
			// parent.
			set
			{
				bool was = gameObject.activeInHierarchy;
				if ((object)parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if ((object)value != null)
					value.children.Add(this);
				Player.ActivationChanged(gameObject, was);
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform FindChild(string name)
		{
			// Only direct children's names match; Unity's Find also takes a slash-separated path.
			foreach (Transform child in children)
				if (child.gameObject.name == name)
					return child;
			return null;
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRot = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		private Vector3 lossyScale
		{
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return rotation * Vector3.Scale(lossyScale, point) + position;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = Quaternion.Inverse(rotation) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
		}
	}
}
