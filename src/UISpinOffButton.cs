/*
 * Shows one character's progress gauge on the spin-off map and starts that character's spin-off
 * flow when tapped. UISpinOffMap passes UpdateUI a ratio that fills the gauge and, at 1 or above,
 * turns on a particle. UISpinOffMap also calls UpdateParticleRenderQueue, which draws the particle
 * in front when the lobby is on top and behind the top layer's widgets otherwise. For Patrol and
 * Precaution episodes, a tap fills the talk box, character and distractor with the spin-off
 * choices. For other episode types it notifies the memory popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Bratara;

/// <summary>
/// UISpinOffButton.
/// </summary>
public sealed class UISpinOffButton : H5Object
{
#region member methods	

	/// <summary>
	/// Updates the UI.
	/// </summary>
	/// <param name="_perOfPreferenceDegree">Per of preference degree.</param>
	public void UpdateUI(float _perOfPreferenceDegree)
	{
		m_SpriteGauge.fillAmount	= _perOfPreferenceDegree;

		// Play is called only when the particle is not already playing, so repeated updates at a
		// full gauge do not restart it.
		if(_perOfPreferenceDegree >= 1.0f){
			m_Particle.gameObject.SetActive(true);
			if(m_Particle.isPlaying == false){
				m_Particle.Play();
			}
		}
		else{
			m_Particle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Updates the particle render queue.
	/// </summary>
	public void UpdateParticleRenderQueue()
	{
		// With the lobby on top, the particle is placed in front of the gauge sprite.
		if(SingletonGameObject<GameManager>.Instance.IsTop<UILobby>() == true){
			m_RenderQueueController.UpdateController(m_SpriteGauge, RenderQueueController.kTYPE.Front);
			return;
		}

		H5Layer eTopLayer	= SingletonGameObject<GameManager>.Instance.GetTopLayer();
		if(eTopLayer == null){
			return;
		}

		UIPanel ePanel	= eTopLayer.GetPanel();
		if(ePanel == null){
			m_RenderQueueController.UpdateController(m_SpriteGauge, RenderQueueController.kTYPE.Front);
			return;
		}

		UIWidget		eBackWidget	= null;
		List<UIWidget>	eListWidget	= ePanel.widgets;
		// Keeps the widget with the lowest draw-call render queue. On a tie the later widget wins,
		// because an earlier one is kept only when its value is strictly lower. Widgets without a
		// draw call are skipped, so a panel with none passes null below.
		for(int n=eListWidget.Count, i=0; i<n; ++i){
			UIWidget eWidget	= eListWidget[i];
			if(eWidget == null || eWidget.drawCall == null){
				continue;
			}

			if(eBackWidget != null && eBackWidget.drawCall.renderQueue < eWidget.drawCall.renderQueue){
				continue;
			}

			eBackWidget	= eWidget;
		}

		m_RenderQueueController.UpdateController(eBackWidget, RenderQueueController.kTYPE.Back);
	}

	/// <summary>
	/// Raises the button spin off event.
	/// </summary>
	public void OnBtnSpinOff()
	{
		SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
		SingletonGameObject<GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.EnableBlackOut);
		SingletonGameObject<ScriptManager>.Instance.SetSpinOffCharCode((int)m_CharCode);

		ScriptManager.kEPISODE_TYPE eType	= SingletonGameObject<ScriptManager>.Instance.GetCurrentType();
		if(eType == ScriptManager.kEPISODE_TYPE.Patrol
		|| eType == ScriptManager.kEPISODE_TYPE.Precaution){
			SingletonGameObject<GameManager>.Instance.Pop<UIMonologue>();

			UITalkBox eTalkBox;
			if(SingletonGameObject<GameManager>.Instance.TryGetObject(out eTalkBox) == true){
				// The last two digits of the character code pick the name text, so code 105 gives
				// 5. The two characters from index 1 of that text fill message 600066.
				int		nNameCode	= (int)m_CharCode % 100;
				string	strName		= SingletonGameObject<TextManager>.Instance.GetText(nNameCode);
				strName				= strName.Substring(1, 2);
				eTalkBox.UpdateUI(0, SingletonGameObject<TextManager>.Instance.GetTextFormat(600066, strName));
				eTalkBox.Show();
			}

			UICharacter eCharacter;
			if(SingletonGameObject<GameManager>.Instance.TryGetObject(out eCharacter) == true){
				eCharacter.UpdateUI((int)m_CharCode);
			}

			UIDistractor eDistractor;
			if(SingletonGameObject<GameManager>.Instance.TryGetObject(out eDistractor) == true){
				int nSpinOffIndex	= SingletonGameObject<ScriptManager>.Instance.GetCurrentSpinOffIndex();
				// The play choice gets 4000 and 1 as its extra arguments only when HasAnSpinOff is
				// false for the current index. Otherwise both are 0.
				if(SingletonObject<DataManager>.Instance.HasAnSpinOff(nSpinOffIndex) == true){
					eDistractor.AddSpinOffSelectUI(600053, UILobby.kNOTIFY.SelectedPlaySpinOff, 0, 0);
				}
				else{
					eDistractor.AddSpinOffSelectUI(600053, UILobby.kNOTIFY.SelectedPlaySpinOff, 4000, 1);
				}
				eDistractor.AddSpinOffSelectUI(600052, UILobby.kNOTIFY.ChangeSpinOffChar, 0, 0);
				eDistractor.AddSpinOffSelectUI(600051, UILobby.kNOTIFY.CancelSpinOff, 0, 0);
				eDistractor.UpdateSpinOffUI();
			}
		}
		else{
			SingletonGameObject<GameManager>.Instance.Notify<UIMemoryPopup>(UIMemoryPopup.kNOTIFY.SelectMemory);
		}
	}

	/// <summary>
	/// Gets the char code.
	/// </summary>
	/// <returns>The char code.</returns>
	public int GetCharCode()
	{
		return (int)m_CharCode;
	}
#endregion
#region member variables	

	[SerializeField]
	private kCHAR_CODE				m_CharCode				= default(kCHAR_CODE);
	[SerializeField]
	private UISprite				m_SpriteGauge			= null;
	[SerializeField]
	private ParticleSystem			m_Particle				= null;
	[SerializeField]
	private RenderQueueController	m_RenderQueueController	= null;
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
