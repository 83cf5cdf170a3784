/*
 * Plays a particle burst while a character's gauge fills from its previous value to its new one.
 * UpdateUI computes both fill amounts from the owned count of the character code, measured against
 * the ending's ENDING_VALUE. It picks the emission rate from the amount added and starts the
 * particles. Update lerps the gauge over the particle duration and pops the layer once the
 * particles stop. The callback passed to UpdateUI runs from DisposeObject.
 */
using UnityEngine;
using Bratara;
using System;

public sealed class UIPreferenceDegreeEffect : H5Layer
{
    [SerializeField] int[] kEMISSION_RATE_OVER_TIME = null;

    [SerializeField] UISprite m_SpriteOfFace = null;
    [SerializeField] UISprite m_SpriteOfGauge = null;
    [SerializeField] ParticleSystem m_Particle = null;

    Action m_Callback = null;

    float m_fRemainEffectTime = 0.0f;
    float m_fDefaulFillAmount = 0.0f;
    float m_fTargetFillAmount = 0.0f;

	public UIPreferenceDegreeEffect() { }

    public override void DisposeObject()
	{
        m_Callback();
    }

	public override void Initialization()
	{
		base.Initialization();
        EscapeEvent     = true;
        TopCheckable    = true;
    }

    void Update()
    {
        if(m_Particle.isPlaying == true)
        {
            m_fRemainEffectTime -= Time.deltaTime;
            // Once time runs out the gauge holds the target until the particles stop.
            if(m_fRemainEffectTime < 0.0f) m_fRemainEffectTime = 0.0f;

            // Progress runs from 0 to 1 over the particle duration. With ENDING_VALUE 100, 50
            // owned and 15 added, the gauge goes from 0.35 to 0.5 and shows 0.425 halfway through.
            float _time = 1.0f - (m_fRemainEffectTime / m_Particle.main.duration);
            m_SpriteOfGauge.fillAmount = Mathf.Lerp(m_fDefaulFillAmount, m_fTargetFillAmount, _time);
        }
        else
        {
            SingletonGameObject<GameManager>.Instance.Pop<UIPreferenceDegreeEffect>();
        }
    }

    public void UpdateUI(int _charCode, int _addValue, Action _callback)
    {
        m_Callback = _callback;
        m_fRemainEffectTime = m_Particle.main.duration;

        // The face sprite uses the last digit of the code, so 1013 selects "MAP_FACE_3".
        int _iCharNum = _charCode % 10;
        m_SpriteOfFace.spriteName = "MAP_FACE_" + _iCharNum;

        int _endingIndex = SingletonGameObject<ScriptManager>.Instance.GetEndingIndex(_charCode, ScriptManager.kEPISODE_TYPE.Ending);
        DIRECTION_SEQ_DATA _seqData = SingletonGameObject<ScriptManager>.Instance.GetDirectionSeqData(_endingIndex);
        int _fillValue = SingletonObject<DataManager>.Instance.GetItemCount(_charCode);
        m_fTargetFillAmount = (float)_fillValue / (float)_seqData.ENDING_VALUE;
        m_fDefaulFillAmount = (float)(_fillValue - _addValue) / (float)_seqData.ENDING_VALUE;
        m_SpriteOfGauge.fillAmount = m_fDefaulFillAmount;

        int _emission = 0;
        // Larger added amounts map to lower indexes of the inspector array: 20 uses entry 0, 15
        // uses entry 1, 7 uses entry 2 and 1 uses entry 3. Any other amount uses a fixed rate of
        // 5.
        switch(_addValue)
        {
            case     1 : _emission = kEMISSION_RATE_OVER_TIME[3]; break;
            case     7 : _emission = kEMISSION_RATE_OVER_TIME[2]; break;
            case    15 : _emission = kEMISSION_RATE_OVER_TIME[1]; break;
            case    20 : _emission = kEMISSION_RATE_OVER_TIME[0]; break;
            default    : _emission = 5; break;
        }
        var _em = m_Particle.emission;
        ParticleSystem.MinMaxCurve _curve = _em.rateOverTime;
        _curve.constantMin = _curve.constantMax = _emission;
        _em.rateOverTime = _curve;

        m_Particle.Play();
    }
}
