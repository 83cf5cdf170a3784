/*
 * Lists clothes and accessories as pooled UIWardrobeSlot entries in a grid and keeps them current.
 * A Refresh notification returns every slot to the pool through DisposeObject and rebuilds the
 * list. Any other notification updates each slot in place. It then reports the BuyAllClothes
 * achievement when every listed slot is owned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Bratara;

/// <summary>
/// UIWardrobe.
/// </summary>
public sealed class UIWardrobe : H5Layer
{
#region member methods	

	// ===========================================================
	// Continue Field Methods
	// ===========================================================

	/// <summary>
	/// Notify the specified _value.
	/// </summary>
	/// <param name="_value">Value.</param>
	public override void Notify(Enum _value)
	{
		kNOTIFY eNotify	= ExtensionManager.Parse<kNOTIFY>(_value);

		if(eNotify == kNOTIFY.Refresh){
			DisposeObject();
			CreateSlot();
		}
		else{
			bool		bNotifyAchievement	= true;

			// Every slot is updated, but the ownership flag stops changing after the first slot
			// that is not owned. An empty list leaves the flag true, so the achievement is still
			// reported.
			for(int n=m_ListSlot.Count, i=0; i<n; ++i){
				UIWardrobeSlot		eSlot		= m_ListSlot[i];
				eSlot.UpdateUI();

				if(bNotifyAchievement == false){
					continue;
				}

				bNotifyAchievement				= eSlot.IsMine();
			}
			
			// 업적처리 : 모든 의상을 얻었을 때
			if(bNotifyAchievement == true){
				SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.BuyAllClothes);
			}
		}
	}
	/// <summary>
	/// 슬롯생성
	/// </summary>
	private void CreateSlot()
	{
		ReadOnlyCollection<COSTUME_DATA>	eCostumeData	= SingletonObject<DataManager>.Instance.GetClothesData();
		using(var iter = eCostumeData.GetEnumerator()){
		while(iter.MoveNext()){
			var eValue			= iter.Current;

			// 코디일때는 구입여부는 판단하지 않는다.
			if(eValue.CRITICAL_INDEX == 0
			&& SingletonObject<DataManager>.Instance.HasItem(eValue.CODE, 1) == false){
				continue;
			}
			
			UIWardrobeSlot 	eSlot	= SingletonGameObject<PoolManager>.Instance.Pop<UIWardrobeSlot>(m_Grid.transform);
			eSlot.UpdateUI(eValue);
			eSlot.name				= eValue.CODE.ToString();
			m_ListSlot.Add(eSlot);
		}}
		
		m_Grid.Reposition();
	}
#endregion
#region member variables	

	/// <summary>
	/// Notify<see cref="UIWardrobe.kNOTIFY"/>
	/// </summary>
	public enum kNOTIFY		
	{
		UpdateSlot,
		Refresh,
	}

	[SerializeField]
	private UIGrid					m_Grid			= null;

	private List<UIWardrobeSlot>	m_ListSlot		= new List<UIWardrobeSlot>();

#endregion
#region framework
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public override void DisposeObject()
	{
		for(int n=m_ListSlot.Count, i=0; i<n; ++i){
			m_ListSlot[i].DisposeObject();
		}
		// The list is cleared after the slots go back to the pool, so CreateSlot starts from an
		// empty list.
		m_ListSlot.Clear();
	}
	
	/// <summary>
	/// Initialization H5Layer.
	/// </summary>
	public override void Initialization()
	{
		base.Initialization();
		TopCheckable = false;

		CreateSlot();
	}
#endregion
}
