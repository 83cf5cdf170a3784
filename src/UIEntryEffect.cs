/*
 * Shows an entry banner when an episode starts. Initialization activates one root chosen by
 * ScriptManager's current episode type, disables give-up and plays the entry sound. After
 * EndAnimation arms a countdown, Update pops the layer once kDESTROY_DELAY seconds have passed.
 * DisposeObject then notifies BeginEpisode and re-enables the give-up that Initialization
 * disabled.
 */
using Bratara;
using UnityEngine;

public sealed class UIEntryEffect : H5Layer
{
    [SerializeField]
    UILabel                     m_LabelOfEpisodeNo  = null;

    [SerializeField]
    UnityEngine.GameObject      m_RootOfPrologue    = null;
    [SerializeField]
    UnityEngine.GameObject      m_RootOfEpisode     = null;
    [SerializeField]
    UnityEngine.GameObject      m_RootOfCritical    = null;
    [SerializeField]
    UnityEngine.GameObject      m_RootOfPatrol      = null;
    [SerializeField]
    UnityEngine.GameObject      m_RootOfPrecaution  = null;
    [SerializeField]
    UnityEngine.GameObject      m_RootOfEnding      = null;
    [SerializeField]
    UnityEngine.GameObject      m_RootOfMemory      = null;
    [SerializeField]
    UnityEngine.GameObject      m_RootOfGift        = null;

    /// <summary>
    /// Seconds between EndAnimation and popping the layer.
    /// </summary>
    [SerializeField]
    float                       kDESTROY_DELAY      = .5f;
    /// <summary>
    /// Zero means idle; Update does nothing until EndAnimation sets it.
    /// </summary>
    float                       m_fRemainTime       = 0f;

    #region [ Base Method ]
    public override void DisposeObject()
    {
        SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.BeginEpisode);
        SingletonGameObject<GameManager>.Instance.Notify<UIBackground>(UIBackground.kNOTIFY.EnableGiveUp);
    }

    public override void Initialization()
    {
        base.Initialization();

        TopCheckable = false;

        // Give-up stays disabled while the banner is up; DisposeObject turns it back on.
        SingletonGameObject<GameManager>.Instance.Notify<UIBackground>(UIBackground.kNOTIFY.DisableGiveUp);

        // Types without a case leave every root inactive. Ending and TrueEnding share one root,
        // and so do the two Memory types.
        switch (SingletonGameObject<ScriptManager>.Instance.GetCurrentType())
        {
            case ScriptManager.kEPISODE_TYPE.Prologue:
                m_RootOfPrologue.SetActive(true);
                break;
            case ScriptManager.kEPISODE_TYPE.Episode:
                UpdateEpisode();
                break;
            case ScriptManager.kEPISODE_TYPE.Critical:
                m_RootOfCritical.SetActive(true);
                break;
            case ScriptManager.kEPISODE_TYPE.Patrol:
                m_RootOfPatrol.SetActive(true);
                break;
            case ScriptManager.kEPISODE_TYPE.Precaution:
                m_RootOfPrecaution.SetActive(true);
                break;
            case ScriptManager.kEPISODE_TYPE.Ending:
            case ScriptManager.kEPISODE_TYPE.TrueEnding:
                m_RootOfEnding.SetActive(true);
                break;
            case ScriptManager.kEPISODE_TYPE.Memory_01:
            case ScriptManager.kEPISODE_TYPE.Memory_02:
                m_RootOfMemory.SetActive(true);
                break;
            case ScriptManager.kEPISODE_TYPE.Gift:
                m_RootOfGift.SetActive(true);
                break;
        }

        SingletonGameObject<SoundManager>.Instance.PlayEffect("EnterEpisode", true);

        Show();
    }

    private void Update()
    {
        if (m_fRemainTime == 0f)
            return;

        // With the default 0.5 s delay and about 16 ms frames, the countdown passes zero after
        // roughly 32 frames.
        m_fRemainTime -= Time.deltaTime;

        if (m_fRemainTime > 0f)
            return;

        SingletonGameObject<GameManager>.Instance.Pop<UIEntryEffect>();
    }
    #endregion

    private void UpdateEpisode()
    {
        // The number shown is the EPISODE_NO of the direction data at the script's current index.
        int nIndex = SingletonGameObject<ScriptManager>.Instance.GetCurrentIndex();
        DIRECTION_SEQ_DATA data = SingletonGameObject<ScriptManager>.Instance.GetDirectionSeqData(nIndex);
        m_LabelOfEpisodeNo.text = data.EPISODE_NO.ToString();
        m_RootOfEpisode.SetActive(true);
    }

    /// <summary>
    /// Arms the countdown; calling it again restarts it from the full delay.
    /// </summary>
    public void EndAnimation()
    {
        m_fRemainTime = kDESTROY_DELAY;
    }
}
