/*
 * Runs the inspector-assigned UnityEvent or hides its own GameObject when called. After
 * DisposeObject the event is null, so __END_ANIMATION__ does nothing.
 */
namespace Bratara
{
	using UnityEngine;
	using UnityEngine.Events;


	public sealed class EndAnimation : H5Object
	{
		[SerializeField] private UnityEvent m_Callback;

		public override void DisposeObject()
		{
			m_Callback = null;
		}

		public void __END_ANIMATION__()
		{
			if (this.m_Callback == null)
				return;
			
			m_Callback.Invoke();
		}

		public void __END_ANIMATION_INACTIVE_()
		{
			CacheGameObject.SetActive(false);
		}
	}
}
