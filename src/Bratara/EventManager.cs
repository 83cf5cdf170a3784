using System;

namespace Bratara
{
	/// <summary>
	/// 이벤트 처리
	/// </summary>
	public sealed class EventManager : SingletonGameObject<EventManager>
	{
		private bool		m_bCheck	=	false;
		private	Action		m_Action	=	null;

		/// <summary>
		/// 생성자
		/// </summary>
		EventManager()	{ }

		/// <summary>
		/// 객체해제
		/// </summary>
		public override void DisposeObject()
		{
			m_Action = null;
		}
		
		/// <summary>
		/// 갱신(호출 후 한 프레임 뒤에 콜백 메소드 호출하기 때문에 이렇게 처리했음)
		/// </summary>
		private void Update()
		{
			if(m_Action == null)
				return;

			// Skips one Update after AddEvent, so the action runs one frame later. A newer
			// AddEvent replaces a pending one.
			if(m_bCheck == false)
			{
				// The first frame only sets the flag.
				m_bCheck = true;
				return;
			}
			Action action = m_Action;
			m_Action = null;
			action.Invoke();
		}

		/// <summary>
		/// 이벤트 생성
		/// </summary>
		/// <param name="_callback">콜백 애션</param>
		public void AddEvent(Action _callback)
		{
			m_bCheck	=	false;
			m_Action	=	_callback;
		}
	}
}
