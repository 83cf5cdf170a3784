/*
 * Adds to H5Object a depth read from the object's UIPanel, plus the flags GameManager uses to pick
 * the layer for Escape and the top layer.
 */
using UnityEngine;

namespace Bratara
{
	public abstract class H5Layer : H5Object
	{
		private UIPanel m_Panel;

		public bool EscapeEvent { get; set; }

		public bool TopCheckable { get; set; }

		//depth
		public int Depth { get; set; }

		protected H5Layer ()
		{
		}

		//Escape
		public virtual void OnEscapeEvent ()
		{
		}

		public virtual void RefreshPanel ()
		{
			if (m_Panel == null)
			{
				return;
			}

			m_Panel.Refresh ();
		}

		public override void Initialization ()
		{
			TopCheckable = true;
			UpdateDepth ();
		}

		protected void UpdateDepth ()
		{
			// Without a UIPanel, Depth keeps its previous value (0 unless set), and RefreshPanel
			// does nothing.
			m_Panel = CacheGameObject.GetComponent<UIPanel> ();
			if (m_Panel != null)
			{
				Depth = m_Panel.depth;
			}
		}

		public UIPanel GetPanel ()
		{
			return m_Panel;
		}
	}
}
