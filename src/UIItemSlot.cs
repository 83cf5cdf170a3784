using System;
using UnityEngine;
using Bratara;

/// <summary>
/// UIItemSlot.
/// </summary>
public sealed class UIItemSlot : H5Object
{
#region member methods	

	/// <summary>
	/// Updates the UI.
	/// </summary>
	/// <param name="_data">フレンズの獲得アイテムのデータ</param>
	/// <param name="_callback">Callback.</param>
	public void UpdateUI(ITEM_DATA _data, Action<ITEM_DATA> _callback = null)
	{
		m_Data		= _data;
		m_Action	= _callback;

		SetBlackOut(false);

		m_SpriteOfIcon.spriteName	= "ITEM_" + m_Data.ITEM_CODE;
		m_SpriteOfIcon.MakePixelPerfect();
		// After the native size is applied, an icon larger than 100 by 100 is scaled down to fit.
		MakePixelPerfect(m_SpriteOfIcon, 100, 100);
		m_LabelOfQTY.text	= m_Data.QTY.ToString();

		Show();
	}
	
	/// <summary>
	/// Raises the button event.
	/// </summary>
	public void OnBtn()
	{
		// A slot with no callback ignores taps.
		if(m_Action == null){
			return;
		}

		m_Action(m_Data);
	}

	/// <summary>
	/// Sets the black out.
	/// </summary>
	/// <param name="_active">アクティブ:<c>true</c> 非アクティブ:<c>false</c>.</param>
	public void SetBlackOut(bool _active)
	{
		m_SpriteOfBlackOut.enabled	= _active;
	}

	/// <summary>
	/// Gets the item data.
	/// </summary>
	/// <returns>The フレンズの獲得アイテムのデータ.</returns>
	public ITEM_DATA GetItemData()
	{
		return m_Data;
	}

	/// <summary>
	/// Makes the pixel perfect.
	/// </summary>
	/// <param name="_spr">Spr.</param>
	/// <param name="_maxWidth">Max width.</param>
	/// <param name="_maxHeight">Max height.</param>
	public void MakePixelPerfect(UISprite _spr, int _maxWidth, int _maxHeight)
	{
		// Disabled or already small sprites keep their size, so small icons are never scaled up.
		if(_spr.enabled == false){
			return;
		}
		if(_spr.width <= _maxWidth && _spr.height <= _maxHeight){
			return;
		}
		
		Vector2	eFixedSize	= SingletonObject<UtilManager>.Instance.FixedToMaxSize(_maxWidth, _maxHeight, _spr.width, _spr.height);
		_spr.SetDimensions((int)eFixedSize.x, (int)eFixedSize.y);
	}
#endregion
#region member variables	

	private ITEM_DATA m_Data;
	
	[SerializeField]
	private UISprite		m_SpriteOfIcon		= null;
	[SerializeField]
	private UISprite		m_SpriteOfBlackOut	= null;
	[SerializeField]
	private UILabel			m_LabelOfQTY		= null;
	
	private Action<ITEM_DATA>	m_Action;
	
#endregion
#region framework
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public override void DisposeObject()
	{
		m_Data		= null;
		m_Action	= null;
		// Clearing the callback before pooling keeps a reused slot from calling an earlier owner.
		SingletonGameObject<PoolManager>.Instance.Push<UIItemSlot>(CacheGameObject);
	}
#endregion
}
