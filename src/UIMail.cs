using System;
using System.Collections.Generic;
using UnityEngine;
using Bratara;

/// <summary>
/// UIMail.
/// </summary>
public sealed class UIMail : H5Layer
{
#region member methods	

	// ===========================================================
	// Continue Field Methods
	// ===========================================================

	/// <summary>
	/// Raises the escape event event.
	/// </summary>
	public override void OnEscapeEvent()
	{
		SingletonGameObject<GameManager>.Instance.Pop<UIMail>();
	}

	/// <summary>
	/// Notify the specified _value.
	/// </summary>
	/// <param name="_value">Value.</param>
	public override void Notify(Enum _value)
	{
		kNOTIFY eNotify	= ExtensionManager.Parse<kNOTIFY>(_value);
		if(eNotify != kNOTIFY.Refresh){
			return;
		}

		DisposeObject();
		UpdateMailList();
	}

	/// <summary>
	/// Updates the mail list.
	/// </summary>
	private void UpdateMailList()
	{
		List<MAIL_DATA>	eData	= SingletonObject<DataManager>.Instance.GetGameData().MAIL;
		if(eData == null){
			return;
		}
		
		int		nMail	= eData.Count;
		for(int n=0; n<nMail; ++n){
			MAIL_DATA		eValue	= eData[n];
			
			UIMailSlot	eSlot		= SingletonGameObject<PoolManager>.Instance.Pop<UIMailSlot>(m_Grid.transform);
			eSlot.UpdateUI(eValue);
			// Zero-padded names such as "007" make the grid's name order match the mail order.
			eSlot.name					= n.ToString("000");
			m_List.Add(eSlot);
		}
		
		// Repositioning before resetting the scroll starts the list back at the top.
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}
	/// <summary>
	/// Notify<see cref="UIMail.kNOTIFY"/>
	/// </summary>
	public enum kNOTIFY
	{
		Refresh,
	}
#endregion
#region member variables	

	[SerializeField]
	private GameObject					m_RootOfPopup		= null;

	[SerializeField]
	private UIScrollView				m_ScrollView		= null;
	[SerializeField]
	private UIGrid						m_Grid				= null;
	
	private List<UIMailSlot>			m_List				= new List<UIMailSlot>();

#endregion
#region framework

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public override void DisposeObject()
	{
		for(int n=m_List.Count, i=0; i<n; ++i){
			m_List[i].DisposeObject();
		}
		m_List.Clear();
	}
	
	/// <summary>
	/// Initialization H5Layer.
	/// </summary>
	public override void Initialization()
	{
		base.Initialization();
		EscapeEvent	= true;

		
		// The list stays hidden until the server cleanup and the local CleanMail have finished,
		// and only then is it built.
		m_RootOfPopup.SetActive(false);
		SingletonObject<NetworkManager>.Instance.ReqCleanMail(()=>{
			SingletonObject<DataManager>.Instance.CleanMail();
		
			m_RootOfPopup.SetActive(true);
			UpdateMailList();
		});
	}
#endregion
}
