/*
 * Plays full-screen effects chosen by integer codes from the script. UpdateUI parses the code and
 * sets up the sprite, texture, camera or door animation. Update then advances timed effects over
 * kMAX_EFFECT_PROGRESS_SEC and, on completion, notifies ScriptManager with EndScreenEffect, resets
 * the type to None and hides the layer. Most effects call their (bool, bool) callback at once,
 * while FadeOutIn and FadeOut store it for Update to call. Notify with EndEffect, or EndAnimation,
 * cuts a running effect short.
 */
using Bratara;
using UnityEngine;
using UnityEngine.UI;

public sealed class UIScreenEffect : H5Layer
{ 
    public enum kEFFECT
    {
        None = 0         // 없음
    ,   Shaking = 1     // 흔들림
    ,   Highlighting = 2// 하이라이팅
    ,   Flicker = 3     // 깜빡임
    ,   FadeOutIn = 4   // 페이드효과, 값 0이상 1이하

    ,   Fillter = 6     // 샤방샤방
    ,   HighlightingWhite = 7   // 하이라이팅
    ,   HighlightingLineH = 8   // 좌-우 하이라이팅
    ,   HighlightingLineV = 9   // 상-하 하이라이팅
    ,   Suspected = 10        // 수배중에서..
    ,   Door1 = 11      // 문열리는
    ,   Door2 = 12      // 문열리는
    ,   RedBG = 13
    ,   DarkBG = 14
    
    ,   FadeOut = 99     // 페이드아웃
    }

    public enum kNOTIFY
    {
        EndEffect = 0
    }

    [SerializeField]
    UISprite                m_SpriteFadeBG                      = null;
    [SerializeField]
    UITexture               m_TextureOfEffect                   = null;
    [SerializeField]
    float                   kSUSPECTED_FRAME_INTERVAL           = .15f;
    [SerializeField]
    float                   kMAX_EFFECT_PROGRESS_SEC            = 1f;
    [SerializeField]
    UnityEngine.Animation   m_AnimationOfDoor                   = null;

    /// <summary>
    /// None makes Update idle.
    /// </summary>
    kEFFECT                 m_EffectType                        = kEFFECT.None;
    float                   m_fEffectProgressTime               = 0f;
    UnityEngine.Camera      m_Camera                            = null;
    /// <summary>
    /// Held only for FadeOutIn and FadeOut; cleared after the final call.
    /// </summary>
    System.Action<bool, bool> m_Action                          = null;
    /// <summary>
    /// Records whether the midpoint callback of FadeOutIn has already fired, so it fires once.
    /// </summary>
    bool                    m_bEndFadeOut                       = false;

    /// <summary>
    /// Runs from 1 to 3 and picks the Suspected_N texture.
    /// </summary>
    int                     m_nSuspectedFrameIndex              = 0;

    #region [ Base Method ]
    public override void DisposeObject()
    {
    }

    public override void Initialization()
    {
        base.Initialization();

        TopCheckable = false;

        m_SpriteFadeBG.enabled = false;

        Hide();        
    }
    
    /// <summary>
    /// Resets the texture's colour, position and content, but not m_EffectType; callers set None
    /// themselves before hiding.
    /// </summary>
    public override void Hide()
    {
        m_SpriteFadeBG.enabled = false;
        m_TextureOfEffect.mainTexture = null;
        m_TextureOfEffect.color = UnityEngine.Color.white;
        m_TextureOfEffect.cachedTransform.localPosition = UnityEngine.Vector3.zero;
        m_TextureOfEffect.enabled = false;

        base.Hide();
    }

    public override void Notify(System.Enum _value)
    {
        kNOTIFY eNotify = _value.Parse<kNOTIFY>();

        switch(eNotify)
        {
            case kNOTIFY.EndEffect:
                {
                    // None and FadeOutIn are ignored. Door effects stop at once through
                    // EndAnimation. Other effects jump their progress to the maximum, so the next
                    // Update takes the completion path. ScriptManager is notified here immediately
                    // in every handled case.
                    if(m_EffectType != kEFFECT.None && m_EffectType != kEFFECT.FadeOutIn)
                    {
                        if (m_EffectType == kEFFECT.Shaking)
                            DisableShaking();
                        else if ( m_EffectType == kEFFECT.Door1 || m_EffectType == kEFFECT.Door2 )
                        {
                            m_AnimationOfDoor.Stop();
                            EndAnimation();
                        }
                        else
                            m_fEffectProgressTime = kMAX_EFFECT_PROGRESS_SEC;

                        SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.EndScreenEffect);
                    }
                }
                break;

        }
    }

    private void Update()
    {
        if (m_EffectType == kEFFECT.None)
            return;

        m_fEffectProgressTime += Time.deltaTime;

        // For example, a 1 s maximum and 0.25 s elapsed give 0.25; a value of 1 or more ends the
        // effect.
        float fRatio = m_fEffectProgressTime / kMAX_EFFECT_PROGRESS_SEC;

        float fRand, fInColor;

        switch (m_EffectType)
        {
            case kEFFECT.Shaking:
                if (m_Camera == null)
                    return;

                fRand = Random.Range(-5f, 5f);
                float fRand2 = Random.Range(-5f, 5f);
                m_Camera.transform.localPosition = new Vector3(fRand, fRand2);
                break;

            case kEFFECT.Flicker:
                // The sprite toggles every tenth of the duration: a ratio of 0.05 gives 0 and
                // hides it, and 0.15 gives 1 and shows it.
                bool eEnable = (int)(fRatio * 10f) % 2 == 0 ? false : true;
                m_SpriteFadeBG.enabled = eEnable;
                break;

            case kEFFECT.FadeOutIn:
                // A triangular alpha: 0.25 gives 0.5, 0.5 gives full black, and 0.75 gives 0.5
                // again. At the midpoint it hides UITalkBox and calls the callback with (true,
                // false) once.
                fInColor = fRatio <= .5f ? fRatio * 2f : 2f - (fRatio * 2f);
                m_SpriteFadeBG.color = new Color(0f, 0f, 0f, fInColor);

                if(m_bEndFadeOut == false && fRatio >= .5f)
                {
                    SingletonGameObject<GameManager>.Instance.Hide<UITalkBox>();
                    m_bEndFadeOut = true;
                    m_Action(true, false);
                }

                break;

            case kEFFECT.Suspected:
                // Uses its own timer, reset at each frame step, and returns before the generic
                // completion. Frame 1 loads in UpdateUI, frame 2 after 0.15 s and frame 3 after
                // 0.30 s; at 0.45 s the index reaches 4 and the effect ends.
                if(m_fEffectProgressTime >= kSUSPECTED_FRAME_INTERVAL)
                {
                    m_fEffectProgressTime = 0f;

                    if(++m_nSuspectedFrameIndex > 3)
                    {
                        SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.EndScreenEffect);
                        m_EffectType = kEFFECT.None;
                        Hide();
                        return;
                    }

                    LoadEffectTexture(string.Format("Suspected_{0}", m_nSuspectedFrameIndex));
                }
                return;

            // Door effects are not timed; only EndAnimation or Notify ends them.
            case kEFFECT.Door1:
            case kEFFECT.Door2:
                return;

            case kEFFECT.FadeOut:
                // Alpha equals the ratio, reaching opaque at the end, where Hide then disables the
                // sprite.
                m_SpriteFadeBG.color = new Color(0f, 0f, 0f, fRatio);
                break;
        }

        if (fRatio >= 1f)
        {
            if (m_EffectType == kEFFECT.Shaking)
                DisableShaking();

            SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.EndScreenEffect);
            m_EffectType = kEFFECT.None;
            Hide();

            if (m_Action != null)
            {
                // The first argument is true when no midpoint call happened (FadeOut) and false
                // after FadeOutIn's midpoint. The second argument, true, marks the end.
                bool flag = m_bEndFadeOut == true ? false : true;
                m_Action(flag, true);
                m_Action = null;
            }
        }
    }
    #endregion

    public void UpdateUI(int _screenEffect, bool _skipToDistractor, System.Action<bool, bool> _callback)
    {
        // Clears any effect still on screen before setting up the new one.
        if (CacheGameObject.activeSelf == true)
            Hide();

        // Lets the script go on without waiting; for fades the callback also fires at once with
        // (true, true) and is still stored for Update.
        if (_skipToDistractor == true)
            SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.EndScreenEffect);

        m_EffectType = _screenEffect.Parse<kEFFECT>();
        switch (m_EffectType)
        {
            case kEFFECT.Shaking:
                // The camera is zoomed to 0.99 so the shaking edges stay off screen;
                // DisableShaking restores 1 and zero position.
                m_Camera = SingletonObject<UtilManager>.Instance.FindObject<UnityEngine.Camera>(kTAG.MainCamera.ToString());  // 고정 처리
                m_Camera.orthographicSize = .99f;
                break;

            // Here and in the other cases that call EndAnimation first, the type is already None
            // when the texture or sprite is set up. Update therefore does not time these effects,
            // and they stay visible until the next UpdateUI or Hide.
            case kEFFECT.Highlighting:
                EndAnimation();
                LoadEffectTexture("Highlighting");
                m_TextureOfEffect.color = UnityEngine.Color.black;
                break;

            case kEFFECT.Flicker:
                m_SpriteFadeBG.color = Color.white;
                m_SpriteFadeBG.enabled = true;
                break;

            case kEFFECT.FadeOutIn:
                m_SpriteFadeBG.color = new Color(0f, 0f, 0f, 0f);
                m_SpriteFadeBG.enabled = true;
                break;

            case kEFFECT.Fillter:
                EndAnimation();
                LoadEffectTexture("Fillter");
                break;

            case kEFFECT.HighlightingWhite:
                EndAnimation();
                LoadEffectTexture("Highlighting");
                break;

            case kEFFECT.HighlightingLineH:
                EndAnimation();
                LoadEffectTexture("HighlightingLineH");
                break;

            case kEFFECT.HighlightingLineV:
                EndAnimation();
                LoadEffectTexture("HighlightingLineV");
                break;

            case kEFFECT.Suspected:
                m_nSuspectedFrameIndex = 1;

                LoadEffectTexture(string.Format("Suspected_{0}", m_nSuspectedFrameIndex));
                break;

            case kEFFECT.Door1:
                LoadEffectTexture("Door1");
                // Enabling the component with playAutomatically set starts the door clip.
                m_AnimationOfDoor.playAutomatically = true;
                m_AnimationOfDoor.enabled = true;
                break;

            case kEFFECT.Door2:
                LoadEffectTexture("Door2");
                m_AnimationOfDoor.playAutomatically = true;
                m_AnimationOfDoor.enabled = true;
                break;

            case kEFFECT.RedBG:
                EndAnimation();
                m_SpriteFadeBG.color = new Color(1f, 0, 0, .3f);
                m_SpriteFadeBG.enabled = true;
                break;

            case kEFFECT.DarkBG:
                EndAnimation();
                m_SpriteFadeBG.color = new Color(0, 0, 0, .3f);
                m_SpriteFadeBG.enabled = true;
                break;

            case kEFFECT.FadeOut:
                m_SpriteFadeBG.color = new Color(0f, 0f, 0f, 0f);
                m_SpriteFadeBG.enabled = true;
                break;
        }

        // 이펙트 종료를 카운팅하는..
        if (m_EffectType == kEFFECT.FadeOutIn || m_EffectType == kEFFECT.FadeOut)
        {
            m_Action = _callback;
            m_bEndFadeOut = false;
            if (_skipToDistractor == true)
                _callback(true, true);
        }
        else
            _callback(true, true);

        // Progress restarts from zero for every type, including effects that Update will not time.
        m_fEffectProgressTime = 0f;
        Show();
    }

    /// <summary>
    /// Does nothing without a captured camera, so calling it twice is harmless.
    /// </summary>
    private void DisableShaking()
    {
        if (m_Camera == null)
            return;

        m_Camera.orthographicSize = 1f;
        m_Camera.transform.localPosition = Vector3.zero;
        m_Camera = null;
    }

    private void LoadEffectTexture(string _fileName)
    {
        // For example, "Suspected_2" loads "Textures/ScreenEffect/Suspected_2.png" from the
        // Textures bundle.
        m_TextureOfEffect.mainTexture = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<UnityEngine.Texture>(kBUNDLE_NAME.Textures, string.Format("Textures/ScreenEffect/{0}.png", _fileName));
        m_TextureOfEffect.enabled = true;
    }

    /// <summary>
    /// Disables the texture and door animation, notifies ScriptManager and sets None so Update
    /// stops timing the effect.
    /// </summary>
    public void EndAnimation()
    {
        m_TextureOfEffect.enabled = false;
        m_AnimationOfDoor.enabled = false;
        SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.EndScreenEffect);
        m_EffectType = kEFFECT.None;
    }
}
