// Stands in for Unity's UnityEngine.Transform: the hierarchy, and positions that compose parents' position and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> _children = new List<Transform>();
		internal Transform _parent;
		[SerializeField] private Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField] private Vector3 m_LocalScale = Vector3.one;
		[SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;

		#region Hierarchy

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return _children.Count; } }

		public Transform root
		{
			get { return (object)_parent == null ? this : _parent.root; }
		}

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			// Nothing here stops a parent that is this transform or one of its descendants, which
			// makes a loop in the hierarchy. Unity refuses such a parent.
			if (ReferenceEquals(parent, _parent)) return;
			Vector3 worldPosition = position;
			Vector3 worldScale = lossyScale;
			Quaternion worldRotation = rotation;
			bool wasLive = gameObject.isLive;

			if ((object)_parent != null) _parent._children.Remove(this);
			else SceneState.roots.Remove(gameObject);
			_parent = parent;
			if ((object)parent != null)
			{
				parent._children.Add(this);
				if (parent.gameObject._inScene && !gameObject._inScene) SceneState.JoinScene(gameObject);
			}
			else if (gameObject._inScene) SceneState.roots.Add(gameObject);

			if (worldPositionStays)
			{
				Vector3 parentScale = (object)parent == null ? Vector3.one : parent.lossyScale;
				m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
				rotation = worldRotation;
				position = worldPosition;
			}
			SceneState.HandleLiveChange(gameObject, wasLive);
		}

		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place in this stub. Unity reorders the scene's root objects
			// as well.
			if ((object)_parent == null) return;
			_parent._children.Remove(this);
			_parent._children.Insert(System.Math.Clamp(index, 0, _parent._children.Count), this);
		}

		// A child by a path of names separated by '/', inactive ones included.
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform child in current._children)
				{
					if (child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null) return null;
				current = next;
			}
			return current;
		}

		// As Unity: by index, so destroying children while walking them skips some.
		public IEnumerator GetEnumerator()
		{
			for (int index = 0; index < _children.Count; index++)
			{
				yield return _children[index];
			}
		}

		#endregion

		#region Position

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 lossyScale
		{
			get { return (object)_parent == null ? m_LocalScale : Vector3.Scale(_parent.lossyScale, m_LocalScale); }
		}

		public Vector3 position
		{
			get { return (object)_parent == null ? m_LocalPosition : _parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)_parent == null ? m_LocalRotation : _parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)_parent == null ? value : Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Inverse(rotation) * (point - position);
			Vector3 scale = lossyScale;
			return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
		}

		// Moves along this transform's own axes, as Unity's default Space.Self.
		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		private static float Divide(float value, float by)
		{
			return by == 0f ? 0f : value / by;
		}

		private static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		#endregion
	}
}
