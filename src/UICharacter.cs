/*
 * Draws a script character as a body sprite, a face sprite overlaid on it, and an emotion mark.
 * Body and face come from a per-character atlas named "Cha_" plus the code. UpdateUI(EPISODE_DATA)
 * sets the sprites and starts a standing effect that Update advances each frame. When the effect
 * completes, or right away when there is no effect, the class sends EndCharacterEffect to
 * ScriptManager. Notify(EndEffect) skips an effect by jumping its progress to the full duration.
 * m_nPrevFaceCode carries the last face between calls, so a face change on the same character
 * fades through TweenAlpha.
 */
using System;
using UnityEngine;
using Bratara;

/// <summary>
/// UICharacter.
/// </summary>
public sealed class UICharacter : Bratara.H5Object
{
    [SerializeField] private CharacterConstants m_CharacterConstants = null;
    [SerializeField] private UIPanel m_Panel = null;
    [SerializeField] private UISprite m_SpriteChar = null;
    [SerializeField] private UISprite m_SpriteFace = null;
    [SerializeField] private TweenAlpha m_TweenAlpha = null;
    [SerializeField] private Animation m_AnimationOfEmotion = null;
    [SerializeField] private UISprite m_SpriteOfEmotion = null;

    /// <summary>
    /// The last face code applied, and 0 means no face. UpdateFace compares against it, so it must
    /// be written only after UpdateFace runs.
    /// </summary>
    private int m_nPrevFaceCode = 0;

    /// <summary>
    /// Fade duration in seconds, used by FadeIn and FadeOut. ZoomIn uses kMAX_SCALE_TIME instead,
    /// and kMAX_SCALE is the panel scale at the end of the zoom.
    /// </summary>
    [SerializeField]
    private float kMAX_FADE_TIME = 1f;

    [SerializeField]
    private float kMAX_SCALE_TIME = 0.5f;

    [SerializeField]
    private float kMAX_SCALE = 1.5f;

    /// <summary>
    /// Seconds elapsed since the current effect started. It is divided by the effect's duration to
    /// get a 0..1 progress.
    /// </summary>
    private float m_fEffectProgressTime = 0f;
    private kEFFECT m_EffectType = kEFFECT.None;

    /// <summary>
	/// Disposes the object.
	/// </summary>
	public override void DisposeObject()
    {
        Destroy(CacheGameObject);
    }

    /// <summary>
	/// Initialization this instance.
	/// </summary>
	public override void Initialization()
    {
        m_nPrevFaceCode = 0;
        m_fEffectProgressTime = 0f;
        Hide();
    }

    /// <summary>
    /// 캐릭터 숨기기
    /// </summary>
    public override void Hide()
    {
        // The emotion mark is disabled separately, so it does not reappear on the next Show unless
        // UpdateMark enables it again.
        m_SpriteOfEmotion.enabled = false;
        base.Hide();
    }

    /// <summary>
    /// 스크립트 &amp; 캐릭터 연출 완료시
    /// </summary>
    /// <param name="_value"></param>
    public override void Notify(Enum _value)
    {
        kNOTIFY NOTIFY = _value.Parse<kNOTIFY>();
        if (NOTIFY != kNOTIFY.EndEffect)
        {
            return;
        }

        if (m_EffectType == kEFFECT.None)
        {
            return;
        }

        // Setting progress to the full duration makes the next Update reach fTime >= 1, apply the
        // final alpha or scale, and send EndCharacterEffect.
        m_fEffectProgressTime =
        m_EffectType == kEFFECT.ZoomIn ? kMAX_SCALE_TIME :
        kMAX_FADE_TIME;
    }

    private void Update()
    {
        if (m_EffectType == kEFFECT.None)
        {
            return;
        }

        m_fEffectProgressTime += Time.deltaTime;
        // With kMAX_FADE_TIME 1, a FadeIn at 0.25s gives alpha 0.25. With kMAX_SCALE_TIME 0.5 and
        // kMAX_SCALE 1.5, a ZoomIn at 0.25s gives fTime 0.5 and scale 1.25.
        float fTime = m_fEffectProgressTime / (m_EffectType == kEFFECT.ZoomIn ? kMAX_SCALE_TIME : kMAX_FADE_TIME);

        switch (m_EffectType)
        {
            case kEFFECT.FadeIn:
                m_Panel.alpha = fTime;
                break;
            case kEFFECT.FadeOut:
                m_Panel.alpha = 1f - fTime;
                break;
            case kEFFECT.ZoomIn:
                float fScale = 1f + ((kMAX_SCALE - 1f) * fTime);
                m_Panel.cachedTransform.localScale = new Vector3(fScale, fScale, fScale);
                break;
        }

        // Clearing the effect type stops further Update work, so the end notification is sent once
        // per effect.
        if (fTime >= 1f)
        {
            ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.EndCharacterEffect);
            m_EffectType = kEFFECT.None;
        }
    }

    /// <summary>
    /// 업데이트.
    /// </summary>
    /// <param name="_data">Data.</param>
    public void UpdateUI(Bratara.EPISODE_DATA _data)
    {
        // All five fields zero means the line has no character, so the view hides and returns
        // without notifying ScriptManager.
        if (_data.CHA_CODE == 0
            && _data.CHA_BODY == 0
            && _data.CHA_FACE == 0
            && _data.STANDING_EFFECT == 0
            && _data.CHA_MARK == 0)
        {
            Hide();
            return;
        }

        if (_data.CHA_CODE != 0)
        {
            UIAtlas uiAtlas = Bratara.SingletonGameObject<Bratara.ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Cha_" + _data.CHA_CODE);

            // The atlas references are compared. A different atlas counts as a new character, and
            // its face is set directly without a fade.
            bool bDiffChar = (m_SpriteChar.atlas != uiAtlas);
            m_SpriteChar.atlas = uiAtlas;
            m_SpriteFace.atlas = uiAtlas;
            UpdateBody(_data.CHA_BODY);
            UpdateFace(_data.CHA_CODE, _data.CHA_FACE, bDiffChar);
        }
        else
        {
            // With no character code, both sprites are hidden, but the mark and the effect below
            // still apply.
            m_SpriteChar.enabled = false;
            m_SpriteFace.enabled = false;
        }

        UpdateMark(_data.CHA_MARK);
        m_nPrevFaceCode = _data.CHA_FACE;
        m_EffectType = _data.STANDING_EFFECT.Parse<kEFFECT>();

        // With no effect, the character is fully visible at once and ScriptManager is told
        // immediately.
        if (m_EffectType == kEFFECT.None)
        {
            m_Panel.alpha = 1f;
            ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.EndCharacterEffect);
        }
        else if (m_EffectType != kEFFECT.ZoomIn)
        {
            // Fades start from alpha 0 and Update takes over from the next frame. ZoomIn keeps the
            // current alpha.
            m_Panel.alpha = 0f;
        }

        m_fEffectProgressTime = 0f;
        // The scale is reset so a previous ZoomIn's enlarged scale does not carry into this line.
        m_Panel.cachedTransform.localScale = Vector3.one;
        Show();
    }

    /// <summary>
    /// 업데이트.
    /// </summary>
    /// <param name="_charCode">Character code.</param>
    public void UpdateUI(int _charCode)
    {
        // This overload shows body 1 with no face. It starts no effect, sends no notification and
        // leaves the mark unchanged.
        UIAtlas uiAtlas = Bratara.SingletonGameObject<Bratara.ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Cha_" + _charCode);
        bool bDiffChar = (m_SpriteChar.atlas != uiAtlas);

        if (bDiffChar)
        {
            m_SpriteChar.atlas = uiAtlas;
            m_SpriteFace.atlas = uiAtlas;
        }

        UpdateBody(1);
        // Passing true sets the face directly. With face 0 the face sprite becomes transparent
        // instead of fading.
        UpdateFace(_charCode, 0, true);

        m_nPrevFaceCode = 0;
        Show();
    }

    /// <summary>
    /// 바디 사이트 업데이트.
    /// </summary>
    /// <param name="_body">Body.</param>
    private void UpdateBody(int _body)
    {
        // Body 0 keeps the previous body sprite. Otherwise the sprite name is the body number as
        // text.
        if (_body == 0)
        {
            return;
        }

        m_SpriteChar.spriteName = _body.ToString();
        m_SpriteChar.enabled = true;
        m_SpriteChar.MakePixelPerfect();
    }

    /// <summary>
    /// 표정 사이트 업데이트.
    /// </summary>
    /// <param name="_face">Face.</param>
    private void UpdateFace(int _charCode, int _face, bool _diffChar)
    {
        // For a new character the face is set directly, at full alpha or fully transparent when
        // the face is 0, without a tween.
        if (_diffChar)
        {
            if (_face != 0)
            {
                m_SpriteFace.spriteName = _face.Parse<kFACE>().ToString();
                m_SpriteFace.color = new Vector4(1f, 1f, 1f, 1f);
                m_SpriteFace.MakePixelPerfect();
            }
            else
            {
                m_SpriteFace.color = new Vector4(1f, 1f, 1f, 0f);
            }
        }
        else
        {
            // On the same character, removing the face fades the old sprite out, and a changed
            // face swaps the sprite and fades it in. An unchanged face does nothing.
            if (m_nPrevFaceCode != 0 && _face == 0)
            {
                UpdateFaceFadeIn(1f, 0f);
            }
            else if (m_nPrevFaceCode != _face)
            {
                m_SpriteFace.spriteName = _face.Parse<kFACE>().ToString();
                m_SpriteFace.MakePixelPerfect();
                UpdateFaceFadeIn(0f, 1f);
            }
        }


        // MC 표정 위치 조정
        m_SpriteFace.cachedTransform.localPosition = m_CharacterConstants.GetFacePos(_charCode);

        // The face sprite is enabled even when it is transparent. Its visibility is carried by the
        // color alpha or the tween.
        m_SpriteFace.enabled = true;
        m_SpriteFace.MakePixelPerfect();
    }

    // 감정 표시 업데이트
    private void UpdateMark(int _mark)
    {
        if (_mark == 0)
        {
            m_SpriteOfEmotion.enabled = false;
            return;
        }

        // The mark's kEMOTION member name is used as the sprite name in the "Emotions" atlas.
        string strEmotion = _mark.Parse<kEMOTION>().ToString();
        // If the same emotion is already showing, the method returns early, so its animation is
        // not replayed.
        if (m_SpriteOfEmotion.enabled && string.Equals(strEmotion, m_SpriteOfEmotion.spriteName))
        {
            return;
        }

        m_SpriteOfEmotion.atlas = Bratara.SingletonGameObject<Bratara.ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Emotions");
        m_SpriteOfEmotion.spriteName = strEmotion;
        m_SpriteOfEmotion.enabled = true;

        m_SpriteOfEmotion.MakePixelPerfect();
        m_AnimationOfEmotion.Play();
    }

    /// <summary>
    /// 표정 페이드 인
    /// </summary>
    private void UpdateFaceFadeIn(float _from, float _to)
    {
        m_TweenAlpha.from = _from;
        m_TweenAlpha.to = _to;
        // ResetToBeginning restarts the tween from the new from value, even if a previous face
        // tween is still running.
        m_TweenAlpha.ResetToBeginning();
        m_TweenAlpha.enabled = true;
    }

    public enum kFACE
    {
        /// <summary>
        /// kFACE starts at 1, and the member name is used as the face sprite name.
        /// </summary>
        None = 1,
        Smile = 2,      // 기본
        Laugh = 3,      // 웃음
        Angry = 4,      // 화남
        Shout = 5,      // 원망
        ETC = 6,        // 수치 (한쪽 눈가림)
        Sad = 7,        // 슬픔
        Closed = 8,     // 눈감음
        Pain = 9,       // 당황
        Evade = 10,     // 꺼림
        Surprise = 11,  // 놀람
        Sleepy = 12,    // 피곤
    }

    public enum kEFFECT
    {
        None,
        FadeIn,
        FadeOut,
        ZoomIn
    }

    public enum kNOTIFY
    {
        EndEffect,
    }

    public enum kEMOTION
    {
        None,
        StrongExclamationMark,
        StrongQuestionMark,
        Twinkle,
        Irritation,
        ExclamationMark,
        NoteSymbols,
        QuestionMark,
        Sleep,
        BigUnpleasant,
        Unpleasant,
        ColdSweat1,
        ColdSweat2,
        Surprised1,
        Surprised2,
        BlueFlushed,
        Flushed1,
        Flushed2
    }
}
