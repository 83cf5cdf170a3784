namespace Bratara
{
	using UnityEngine;


	/// <summary>
	/// Plays BGM and effects on the two tagged scene AudioSources. A clip loads from Resources, or
	/// with _bundle set from the sound bundle.
	/// </summary>
	public sealed class SoundManager : SingletonGameObject<SoundManager>
	{
		private const string kBUNDLE_EXTENSION = ".wav";

		private AudioSource m_AudioSourceBGM;
		private AudioSource m_AudioSourceEffect;
		private string m_sBGMRootPath = string.Empty;
		private string m_sEffectRootPath = string.Empty;
		private string m_sCurrentBGM = string.Empty;

		private SoundManager(){}

		public override void DisposeObject()
		{
			Clear();
		}

		public void SetAudioSourceForBGMTag(string _tag)
		{
			m_AudioSourceBGM = FindAudioSource(_tag);
		}

		public void SetAudioSourceForEffectTag(string _tag)
		{
			m_AudioSourceEffect = FindAudioSource(_tag);
		}

		public void SetBGMRootPath(string _path)
		{
			m_sBGMRootPath = _path;
		}

		public void SetEffectRootPath(string _path)
		{
			m_sEffectRootPath = _path;
		}

		public void SetBGMVolume(float _volume)
		{
			if (m_AudioSourceBGM != null)
				m_AudioSourceBGM.volume = _volume;
		}

		public void SetEffectVolume(float _volume)
		{
			if (m_AudioSourceEffect != null)
				m_AudioSourceEffect.volume = _volume;
		}

		/// <summary>
		/// Called on every script line, so the track already playing goes on; an empty name or "0"
		/// changes nothing.
		/// </summary>
		public void PlayBGM(string _name, bool _bundle)
		{
			if (m_AudioSourceBGM == null || string.IsNullOrEmpty(_name) || _name == "0" || _name == m_sCurrentBGM)
				return;

			m_sCurrentBGM = _name;
			m_AudioSourceBGM.Stop();
			m_AudioSourceBGM.clip = LoadClip(m_sBGMRootPath, _name, _bundle);
			if (m_AudioSourceBGM.clip == null)
				return;

			m_AudioSourceBGM.loop = true;
			m_AudioSourceBGM.Play();
		}

		/// <summary>
		/// With _release the clip is dropped as well.
		/// </summary>
		public void StopBGM(bool _release)
		{
			m_sCurrentBGM = string.Empty;
			if (m_AudioSourceBGM == null)
				return;

			m_AudioSourceBGM.Stop();
			if (_release)
				m_AudioSourceBGM.clip = null;
		}

		public void PlayEffect(kSOUND_EFFECT _effect, bool _bundle = false)
		{
			PlayEffect(_effect.ToString(), _bundle);
		}

		/// <summary>
		/// _names may hold several comma-separated clip names; empty names and "0" are skipped.
		/// </summary>
		public void PlayEffect(string _names, bool _bundle)
		{
			if (m_AudioSourceEffect == null || string.IsNullOrEmpty(_names))
				return;

			string[] names = _names.Split(',');
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i].Trim();
				if (name.Length == 0 || name == "0")
					continue;

				AudioClip clip = LoadClip(m_sEffectRootPath, name, _bundle);
				if (clip != null)
					m_AudioSourceEffect.PlayOneShot(clip);
			}
		}

		public void Clear()
		{
			StopBGM(true);
			if (m_AudioSourceEffect != null)
				m_AudioSourceEffect.Stop();
		}

		private AudioSource FindAudioSource(string _tag)
		{
			GameObject obj = GameObject.FindWithTag(_tag);
			if (obj == null)
				return null;

			return obj.GetComponent<AudioSource>();
		}

		private AudioClip LoadClip(string _rootPath, string _name, bool _bundle)
		{
			string path = _rootPath + _name;
			if (_bundle)
				return SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<AudioClip>(kBUNDLE_NAME.Sound, path + kBUNDLE_EXTENSION);

			return SingletonGameObject<ResourceManager>.Instance.LoadResource<AudioClip>(path);
		}
	}
}
