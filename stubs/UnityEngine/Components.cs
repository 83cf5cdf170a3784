// Stand-in for Unity's Animation, ParticleSystem, Renderer, Material and AudioSource: timed state and log lines, nothing drawn or heard.
using System;

namespace UnityEngine
{
	// One clip: its length and the event method called at its end (set by the prefab's "animation").
	public sealed class Animation : Behaviour
	{
		internal bool	m_bHasClip;
		internal float	m_fLength;
		internal string	m_sEvent;
		private bool	m_bPlaying;
		private float	m_fTime;

		public bool playAutomatically { get; set; } = true;

		public bool isPlaying
		{
			get { return m_bPlaying; }
		}

		public bool Play()
		{
			if (!m_bHasClip)
				return false;
			m_bPlaying = true;
			m_fTime = 0f;
			return true;
		}

		public void Stop()
		{
			m_bPlaying = false;
		}

		internal override void OnLiveChanged(bool _live)
		{
			if (_live && playAutomatically)
				Play();
			else if (!_live)
				m_bPlaying = false;
		}

		internal override void EngineUpdate()
		{
			if (!m_bPlaying)
				return;
			m_fTime += Time.deltaTime;
			if (m_fTime < m_fLength - 1e-4f)
				return;
			m_bPlaying = false;
			if (!string.IsNullOrEmpty(m_sEvent))
				Messages.SendToObject(m_GameObject, m_sEvent);
		}
	}

	// Plays for main.duration seconds (m_fDuration, a prefab field, default 1) and then stops.
	public sealed class ParticleSystem : Component
	{
		[SerializeField] private float	m_fDuration	=	1f;
		private MinMaxCurve				m_RateOverTime;
		private bool					m_bPlaying;
		private float					m_fTime;

		public bool isPlaying
		{
			get { return m_bPlaying; }
		}

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		public void Play()
		{
			m_bPlaying = true;
			m_fTime = 0f;
		}

		internal override void EngineUpdate()
		{
			if (!m_bPlaying)
				return;
			m_fTime += Time.deltaTime;
			if (m_fTime >= m_fDuration - 1e-4f)
				m_bPlaying = false;
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem _system)
			{
				m_System = _system;
			}

			public float duration
			{
				get { return m_System.m_fDuration; }
			}
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem m_System;

			internal EmissionModule(ParticleSystem _system)
			{
				m_System = _system;
			}

			public MinMaxCurve rateOverTime
			{
				get { return m_System.m_RateOverTime; }
				set { m_System.m_RateOverTime = value; }
			}
		}

		public struct MinMaxCurve
		{
			public float constantMin { get; set; }
			public float constantMax { get; set; }
		}
	}

	public class Renderer : Component
	{
		public Material sharedMaterial { get; set; } = new Material();
	}

	public class Material : Object
	{
		public int renderQueue { get; set; } = 3000;

		internal Material()
		{
			name = "Default-Material";
		}
	}

	// Each Play logs "[device] audio ..."; nothing is heard.
	public sealed class AudioSource : Behaviour
	{
		private bool m_bPlaying;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		public bool isPlaying
		{
			get { return m_bPlaying; }
		}

		public void Play()
		{
			if (!m_bLive)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			// isPlaying stays true until Stop or deactivation, whatever the clip length; in Unity
			// it turns false when a non-looping clip ends.
			m_bPlaying = true;
			Debug.Device("audio play " + ClipName(clip) + Describe(volume) + (loop ? " loop" : string.Empty));
		}

		public void PlayOneShot(AudioClip _clip)
		{
			PlayOneShot(_clip, 1f);
		}

		public void PlayOneShot(AudioClip _clip, float _volumeScale)
		{
			Debug.Device("audio one-shot " + ClipName(_clip) + Describe(volume * _volumeScale));
		}

		public void Stop()
		{
			if (!m_bPlaying)
				return;
			m_bPlaying = false;
			Debug.Device("audio stop " + ClipName(clip));
		}

		internal override void OnLiveChanged(bool _live)
		{
			if (!_live)
				m_bPlaying = false;
		}

		private static string ClipName(AudioClip _clip)
		{
			return _clip == null ? "(no clip)" : _clip.name;
		}

		private string Describe(float _volume)
		{
			return " volume " + _volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + (mute ? " muted" : string.Empty);
		}
	}
}
