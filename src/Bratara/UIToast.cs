namespace Bratara
{
	using System.Collections;
	using UnityEngine;


	/// <summary>
	/// A short pooled message; it goes back to the pool kSHOW_TIME seconds after Show.
	/// </summary>
	public sealed class UIToast : H5Object
	{
		private const float kSHOW_TIME = 1.5f;

		[SerializeField] private UILabel m_Label = null;

		public override void DisposeObject()
		{
			SingletonGameObject<PoolManager>.Instance.Push<UIToast>(CacheGameObject);
		}

		public void Show(int _textCode)
		{
			Show(SingletonGameObject<TextManager>.Instance.GetText(_textCode));
		}

		public void Show(string _text)
		{
			m_Label.text = _text;
			base.Show();

			StopAllCoroutines();
			StartCoroutine(DisposeAfterTime());
		}

		private IEnumerator DisposeAfterTime()
		{
			yield return new WaitForSeconds(kSHOW_TIME);
			DisposeObject();
		}
	}
}
