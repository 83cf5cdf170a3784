using System;
using UnityEngine;
using Bratara;

/// <summary>
/// Base of the message popups: a title and up to two buttons, confirm and cancel, each with its
/// own callback.
/// </summary>
public abstract class UIBasedPopup : H5Layer
{
	private const float kBUTTON_OFFSET_X = 130f;

	[SerializeField] protected UILabel m_LabelTitle = null;
	[SerializeField] private GameObject m_BtnConfirm = null;
	[SerializeField] private UILabel m_LabelConfirm = null;
	[SerializeField] private GameObject m_BtnCancel = null;
	[SerializeField] private UILabel m_LabelCancel = null;

	private Action m_ActionConfirm = null;
	private Action m_ActionCancel = null;

	public override void DisposeObject()
	{
		m_ActionConfirm = null;
		m_ActionCancel = null;
	}

	/// <summary>
	/// A text code of 0 leaves the button's label as it is.
	/// </summary>
	public void UpdateConfirmBtn(bool _active, Action _callback, int _textCode = 0)
	{
		m_ActionConfirm = _callback;
		UpdateButton(m_BtnConfirm, m_LabelConfirm, _active, _textCode);
	}

	public void UpdateCancelBtn(bool _active, Action _callback, int _textCode = 0)
	{
		m_ActionCancel = _callback;
		UpdateButton(m_BtnCancel, m_LabelCancel, _active, _textCode);
	}

	private void UpdateButton(GameObject _button, UILabel _label, bool _active, int _textCode)
	{
		_button.SetActive(_active);

		if (_textCode != 0)
			_label.text = SingletonGameObject<TextManager>.Instance.GetText(_textCode);
	}

	/// <summary>
	/// Two active buttons sit side by side, cancel on the left; a single one is centred.
	/// </summary>
	protected void SortButton()
	{
		bool confirm = m_BtnConfirm.activeSelf;
		bool cancel = m_BtnCancel.activeSelf;

		SetButtonX(m_BtnConfirm, cancel ? kBUTTON_OFFSET_X : 0f);
		SetButtonX(m_BtnCancel, confirm ? -kBUTTON_OFFSET_X : 0f);
	}

	private void SetButtonX(GameObject _button, float _x)
	{
		Transform trans = _button.transform;
		Vector3 pos = trans.localPosition;
		pos.x = _x;
		trans.localPosition = pos;
	}

	/// <summary>
	/// Hides the popup first, so the callback may show it again with new content.
	/// </summary>
	public virtual void OnBtnConfirm()
	{
		Action callback = m_ActionConfirm;
		Hide();

		if (callback != null)
			callback();
	}

	public virtual void OnBtnCancel()
	{
		Action callback = m_ActionCancel;
		Hide();

		if (callback != null)
			callback();
	}
}
