/*
 * One wardrobe entry shows a costume's name and icon, its price or an owned label, and an equipped
 * mark, and lets the player buy it or toggle equipping it. UIWardrobe builds it with
 * UpdateUI(data). It later calls the parameterless UpdateUI to refresh ownership and equip state
 * from DataManager. Equipping sends a network request, and DisposeObject clears the data and
 * returns the object to the pool.
 */
using UnityEngine;
using Bratara;

/// <summary>
/// UIWardrobeSlot.
/// </summary>
public sealed class UIWardrobeSlot : H5Object
{
#region member methods	

	/// <summary>
	/// Updates the UI.
	/// </summary>
	/// <param name="_data">Data.</param>
	public void UpdateUI(COSTUME_DATA _data)
	{
		m_Data	= _data;

		m_LabelItemName.text	= SingletonGameObject<TextManager>.Instance.GetText(m_Data.CODE);
		UpdateUI();

		m_SpriteIcon.spriteName	= "ITEM_" + m_Data.CODE;

		Show();
	}

	/// <summary>
	/// Updates the UI.
	/// </summary>
	public void UpdateUI()
	{
		// Holding quantity 1 counts as owned. Costumes that are not owned show the buy button and
		// the formatted price.
		if(SingletonObject<DataManager>.Instance.HasItem(m_Data.CODE, 1) == false){
			m_LabelOfHas.enabled	= false;

			m_BtnBuy.SetActive(true);
			m_LabelPrice.text		= m_Data.PRICE.ToString().ParseToCashFormat();
		}
		else{
			m_LabelOfHas.enabled	= true;
			m_BtnBuy.SetActive(false);
		}

		// The mark shows when this code is either the equipped clothes or the equipped accessory.
		m_SpriteEquip.enabled	= SingletonObject<DataManager>.Instance.EquipClothesCode == m_Data.CODE
								  || SingletonObject<DataManager>.Instance.EquipAccCode == m_Data.CODE ? true : false;
	}


	/// <summary>
	/// Raises the button buy event.
	/// </summary>
	public void OnBtnBuy()
	{
		SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

		// Buying the clothes that are already equipped does nothing.
		if(SingletonObject<DataManager>.Instance.EquipClothesCode == m_Data.CODE){
			return;
		}

		ShowCostumePopup();
	}
	
	/// <summary>
	/// Raises the button equip event.
	/// </summary>
	public void OnBtnEquip()
	{
		SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
		
		// Tapping equip on a costume that is not owned goes to the buy flow instead.
		if(false == SingletonObject<DataManager>.Instance.HasItem(m_Data.CODE, 1)){
			OnBtnBuy();
			return;
		}
		
		if(m_Data.ACC == 1){
			// Equipping the accessory that is already worn sends 0, which
			// UILobbyCharacter.UpdateAcc treats as no accessory. The local code, the lobby
			// character and this slot change only in the request's callback.
			var	nEquipAccCode	= (SingletonObject<DataManager>.Instance.EquipAccCode == m_Data.CODE) ? 0 : m_Data.CODE;
			SingletonObject<NetworkManager>.Instance.ReqEquipAcc(nEquipAccCode, ()=>{
				SingletonObject<DataManager>.Instance.EquipAccCode	= nEquipAccCode;
				SingletonGameObject<GameManager>.Instance.Notify<UILobbyCharacter>(UILobbyCharacter.kNOTIFY.UpdateClothes);
				UpdateUI();
			});
		}
		else{
			var	nEquipClothesCode	= (SingletonObject<DataManager>.Instance.EquipClothesCode == m_Data.CODE) ? 0 : m_Data.CODE;
			// Clothes use the same toggle, but this branch passes no callback, so neither
			// DataManager nor the lobby is updated here.
			SingletonObject<NetworkManager>.Instance.ReqEquipClothes(nEquipClothesCode);
		}
	}

	/// <summary>
	/// Shows the costume popup.
	/// </summary>
	private void ShowCostumePopup()
	{
		UICostumePopup	eLayer;
		if(SingletonGameObject<GameManager>.Instance.TryGetObject(out eLayer) == false){
			return;
		}
		
		eLayer.UpdateUI(m_Data);
	}

	/// <summary>
	/// Determines whether this instance is mine.
	/// </summary>
	/// <returns><c>true</c> if this instance is mine; otherwise, <c>false</c>.</returns>
	public bool IsMine()
	{
		return SingletonObject<DataManager>.Instance.HasItem(m_Data.CODE, 1);
	}
#endregion
#region member variables	

	[SerializeField]
	private CharacterConstants		m_CharacterConstants	= null;

	[SerializeField]
	private GameObject				m_BtnBuy		= null;
	[SerializeField]
	private UILabel					m_LabelPrice	= null;
	[SerializeField]
	private UILabel					m_LabelItemName	= null;
	[SerializeField]
	private UILabel					m_LabelOfHas	= null;
	[SerializeField]
	private UISprite				m_SpriteIcon	= null;
	[SerializeField]
	private UISprite				m_SpriteEquip	= null;

	private COSTUME_DATA			m_Data;

#endregion	
#region framework
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public override void DisposeObject()
	{
		m_Data	= null;
		SingletonGameObject<PoolManager>.Instance.Push<UIWardrobeSlot>(CacheGameObject);
	}
#endregion
}
