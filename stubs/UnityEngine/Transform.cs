// Stand-in for Unity's Transform: hierarchy, local position/rotation/scale and world position.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only the hierarchy, local values and world position are public here, while Unity's Transform
	/// also exposes rotation, lossyScale, TransformPoint and InverseTransformPoint as public
	/// members.
	/// </summary>
	public class Transform : Component
	{
		internal Transform						m_Parent;
		internal readonly List<Transform>		m_Children			=	new List<Transform>();
		private Vector3							m_vLocalPosition;
		private Quaternion						m_qLocalRotation	=	Quaternion.identity;
		private Vector3							m_vLocalScale		=	Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_vLocalPosition; }
			set { m_vLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_qLocalRotation; }
			set { m_qLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_vLocalScale; }
			set { m_vLocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_vLocalPosition : m_Parent.TransformPoint(m_vLocalPosition); }
			set { m_vLocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		internal Quaternion WorldRotation
		{
			get { return m_Parent == null ? m_qLocalRotation : m_Parent.WorldRotation * m_qLocalRotation; }
		}

		internal Vector3 LossyScale
		{
			get { return m_Parent == null ? m_vLocalScale : Vector3.Scale(m_Parent.LossyScale, m_vLocalScale); }
		}

		private Vector3 TransformPoint(Vector3 _point)
		{
			return position + WorldRotation * Vector3.Scale(LossyScale, _point);
		}

		private Vector3 InverseTransformPoint(Vector3 _point)
		{
			Vector3 local = Quaternion.Inverse(WorldRotation) * (_point - position);
			Vector3 scale = LossyScale;
			return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
		}

		private static float Divide(float _value, float _by)
		{
			return _by == 0f ? 0f : _value / _by;
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform _parent)
		{
			SetParent(_parent, true);
		}

		public void SetParent(Transform _parent, bool _worldPositionStays)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = WorldRotation;
			Vector3 worldScale = LossyScale;

			SetParentRaw(_parent);

			if (_worldPositionStays)
			{
				position = worldPosition;
				m_qLocalRotation = m_Parent == null ? worldRotation : Quaternion.Inverse(m_Parent.WorldRotation) * worldRotation;
				Vector3 parentScale = m_Parent == null ? Vector3.one : m_Parent.LossyScale;
				m_vLocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			Scene.Refresh(m_GameObject);
		}

		internal void SetParentRaw(Transform _parent)
		{
			if (m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = _parent;
			if (m_Parent != null)
				m_Parent.m_Children.Add(this);
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		/// <summary>
		/// An index out of range throws the List's ArgumentOutOfRangeException in this stub, where
		/// Unity throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int _index)
		{
			return m_Children[_index];
		}

		public Transform Find(string _path)
		{
			Transform current = this;
			foreach (string part in _path.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}
	}
}
