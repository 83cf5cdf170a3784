/*
 * Fills each spin-off button's gauge from the player's item count for that character, measured
 * against the ending's ENDING_VALUE. It also forwards render queue updates to every button in the
 * inspector list, and the diary button pushes UIDiary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Bratara;

/// <summary>
/// UISpinOffMap.
/// </summary>
public sealed class UISpinOffMap : H5Object
{
#region member methods	

	/// <summary>
	/// Updates the UI.
	/// </summary>
	public void UpdateUI()
	{
		for(int nBtn=m_ListOfBtn.Count, n=0; n<nBtn; ++n){
			UISpinOffButton	eBtnSpinOff	= m_ListOfBtn[n];
			int nCharCode						= eBtnSpinOff.GetCharCode();
			/// 엔딩인덱스구하기
			int nIndexOfEnding					= SingletonGameObject<ScriptManager>.Instance.GetEndingIndex(nCharCode, ScriptManager.kEPISODE_TYPE.Ending);
			DIRECTION_SEQ_DATA eDataOfEncding	= SingletonGameObject<ScriptManager>.Instance.GetDirectionSeqData(nIndexOfEnding);

			// This is float division, so 30 items against an ENDING_VALUE of 60 gives 0.5, half a
			// gauge. Counts at or above the value reach 1 and light the particle.
			float fPerPreferenceDegree	= (float)SingletonObject<DataManager>.Instance.GetItemCount(nCharCode) / (float)eDataOfEncding.ENDING_VALUE;
			eBtnSpinOff.UpdateUI(fPerPreferenceDegree);
		}
	}

	/// <summary>
	/// Updates the particle.
	/// </summary>
	public void UpdateParticle()
	{
		for(int n=m_ListOfBtn.Count, i=0; i<n; ++i){
			m_ListOfBtn[i].UpdateParticleRenderQueue();
		}
	}

	/// <summary>
	/// Raises the button diary event.
	/// </summary>
	public void OnBtnDiary()
	{
		SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
		SingletonGameObject<GameManager>.Instance.Push<UIDiary>(Constants.kPREFAB_UI_DIARY);
	}
#endregion
#region member variables	

	[SerializeField]
	private List<UISpinOffButton>	m_ListOfBtn	= null;
#endregion
#region framework
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public override void DisposeObject()
	{
	}
#endregion
}
