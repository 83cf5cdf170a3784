/*
 * Places a renderer's shared material just in front of or behind an NGUI widget, using the
 * widget's draw-call render queue plus or minus one. [ExecuteInEditMode] makes Update do this in
 * the editor as well.
 */
namespace Bratara
{
	using UnityEngine;


	[ExecuteInEditMode]
	public sealed class RenderQueueController : H5Object
	{
		public enum kTYPE
		{
			None, Front, Back
		}

		[SerializeField] private UIWidget m_Widget = null;
		[SerializeField] private Renderer m_Renderer = null;
		[SerializeField] private kTYPE m_Type = kTYPE.Front;

		private int m_nCurrentRenderQueue = -1;


		private void Awake()
		{
		}

		public override void DisposeObject()
		{
		}

		#region Control
		private void Update()
		{
			if (m_Widget == null || m_Renderer == null || m_Widget.drawCall == null)
				return;

			int _renderQueue = m_Widget.drawCall.renderQueue;

			if (m_nCurrentRenderQueue == _renderQueue)
				return;

			// Only Front adds one; Back and None subtract one. E.g. a widget queue of 3005 gives
			// 3006 for Front and 3004 otherwise. Changing sharedMaterial affects every renderer
			// that uses that material.
			m_nCurrentRenderQueue = _renderQueue + (m_Type == kTYPE.Front ? 1 : -1);
			m_Renderer.sharedMaterial.renderQueue = m_nCurrentRenderQueue;
		}
		#endregion

		#region Public
		public void UpdateController(UIWidget _widget, kTYPE _type = kTYPE.None)
		{
			m_Widget = _widget;
			m_Type = _type;

			// With no widget, the material is set back to queue 3000.
			if (m_Widget == null && m_Renderer != null && m_Renderer.sharedMaterial != null)
				m_Renderer.sharedMaterial.renderQueue = 3000;
		}
		#endregion
	}
}
