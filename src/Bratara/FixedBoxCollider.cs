/*
 * Keeps the BoxCollider's center at m_vFixedPosition as the scroll view moves, by offsetting the
 * center by the scroll view's local position. E.g. a fixed position of (0,0,0) with the scroll
 * view at (0,-200,0) gives a center of (0,200,0).
 */
namespace Bratara
{
	using UnityEngine;


	[RequireComponent(typeof(UIDragScrollView), typeof(BoxCollider))]
	public sealed class FixedBoxCollider : H5Object
	{
		[SerializeField] private Transform m_ScrollView = null;
		[SerializeField] private BoxCollider m_BoxCollider = null;
		[SerializeField] private Vector3 m_vFixedPosition = Vector3.zero;

		private Vector3 m_vPrevPosition = Vector3.zero;


		public override void DisposeObject()
		{
		}

		private void Awake()
		{
			m_vPrevPosition = m_ScrollView.localPosition;
			m_BoxCollider.center = m_vFixedPosition - m_vPrevPosition;
		}

		/// <summary>
		/// Skips the recompute while the scroll view's position is unchanged.
		/// </summary>
		private void Update()
		{
			if (m_vPrevPosition == m_ScrollView.localPosition)
				return;

			m_vPrevPosition = m_ScrollView.localPosition;

			m_BoxCollider.center = m_vFixedPosition - m_vPrevPosition;
		}
	}

}
