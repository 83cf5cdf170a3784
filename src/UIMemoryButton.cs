/*
 * Sets a memory button to unlocked, with a ticket icon, or locked, with a lock icon and a stored
 * message. The choice depends on whether scripts are enabled and which endings DataManager
 * records. UpdateUI resets the stored state, keeps the callback, then runs either the
 * single-character check or the all-character ending check. OnBtn later reads that state and
 * either shows a toast or invokes the callback.
 */
using UnityEngine;

public sealed class UIMemoryButton : Bratara.H5Object
{
    [SerializeField] private UISprite m_SpriteOfBtn = null;
    [SerializeField] private UISprite m_SpriteIcon = null;

    private System.Action m_Action = null;

    /// <summary>
    /// Empty after UpdateUI unless UpdateLock ran, so a non-empty value marks the button as locked.
    /// </summary>
    private string m_sToastText = null;

    private bool m_bEnableScript = false;

    public override void DisposeObject()
    {
        m_Action = null;
    }

    public void UpdateUI(int _charCode, bool _enableScript, System.Action _callback)
    {
        m_bEnableScript = _enableScript;

        m_sToastText = string.Empty;

        m_SpriteIcon.enabled = false;
        m_SpriteOfBtn.spriteName = "BIG_BUTTON_A";

        m_Action = _callback;

        // A code of 0 requires every character's ending rather than one character's.
        if (_charCode == 0)
        {
            CheckAllEnding();
        }
        else
        {
            CheckEnding(_charCode);
        }

        Show();
    }

    private void UpdateTicketIcon()
    {
        m_SpriteIcon.enabled = true;
        m_SpriteIcon.spriteName = "ITEM_" + 4000.ToString();
        m_SpriteIcon.MakePixelPerfect();
    }

    private void UpdateLock(string _text)
    {
        m_sToastText = _text;

        m_SpriteIcon.enabled = true;
        m_SpriteIcon.spriteName = "LOCK";
        m_SpriteIcon.MakePixelPerfect();
        // The lock icon is drawn at half its pixel-perfect size, and the button switches to the C
        // background.
        m_SpriteIcon.cachedTransform.localScale = new Vector3(0.5f, 0.5f);

        m_SpriteOfBtn.spriteName = "BIG_BUTTON_C";
    }

    private void CheckAllEnding()
    {
        // Starts true and becomes false at the first kCHAR_CODE value whose ending DataManager
        // lacks, which also stops the loop.
        bool hasAll = true;
        var dummy = System.Enum.GetValues(typeof(kCHAR_CODE));

        for (int i = 0, length = dummy.Length; i < length; i++)
        {
            int endingIndex = Bratara.SingletonGameObject<ScriptManager>.Instance.GetEndingIndex((int)dummy.GetValue(i), ScriptManager.kEPISODE_TYPE.Ending);

            if (!Bratara.SingletonObject<DataManager>.Instance.HasAnEnding(endingIndex))
            {
                hasAll = false;

                break;
            }
        }

        // Even with every ending unlocked, the button stays locked when its script is disabled.
        if (m_bEnableScript && hasAll)
        {
            UpdateTicketIcon();
        }
        else
        {
            UpdateLock(Bratara.SingletonGameObject<TextManager>.Instance.GetText(600084));
        }
    }

    private void CheckEnding(int _charCode)
    {
        int endingIndex = Bratara.SingletonGameObject<ScriptManager>.Instance.GetEndingIndex(_charCode, ScriptManager.kEPISODE_TYPE.Ending);

        if (m_bEnableScript && Bratara.SingletonObject<DataManager>.Instance.HasAnEnding(endingIndex))
        {
            UpdateTicketIcon();
        }
        else
        {
            // The format argument is the character code modulo 10, so 103 gives 3.
            UpdateLock(Bratara.SingletonGameObject<TextManager>.Instance.GetTextFormat(600083, new int[] { _charCode % 10 }));
        }
    }

    public void OnBtn()
    {
        Bratara.SingletonGameObject<Bratara.SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        if (m_Action == null)
            return;

        // The disabled check runs before the lock check, so a disabled button shows the fixed
        // toast 910007 rather than its stored lock message.
        if (!m_bEnableScript)
        {
            Bratara.SingletonGameObject<Bratara.PoolManager>.Instance.Pop<Bratara.UIToast>().Show(910007);
            return;
        }

        if (!string.IsNullOrEmpty(m_sToastText))
        {
            Bratara.SingletonGameObject<Bratara.PoolManager>.Instance.Pop<Bratara.UIToast>().Show(m_sToastText);
            return;
        }

        m_Action.Invoke();
    }
}
