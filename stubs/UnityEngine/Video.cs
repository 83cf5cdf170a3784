// Stand-in for Unity's VideoPlayer: plays on enable (play on awake) and logs; it has no clip, so it ends at once.
namespace UnityEngine.Video
{
	public sealed class VideoPlayer : Behaviour
	{
		private bool m_bPlaying;

		public Camera targetCamera { get; set; }

		public bool isPlaying
		{
			get { return m_bPlaying; }
		}

		internal override void OnLiveChanged(bool _live)
		{
			if (m_bPlaying == _live)
				return;
			m_bPlaying = _live;
			Debug.Device(_live ? "video play " + name : "video stop " + name);
		}

		// There is no clip (blank placeholder), so a started video ends on the next frame.
		internal override void EngineUpdate()
		{
			if (!m_bPlaying)
				return;
			m_bPlaying = false;
			Debug.Device("video end " + name);
		}
	}
}
