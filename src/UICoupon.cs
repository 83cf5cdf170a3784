/*
 * Coupon entry layer. Every Show empties the code label, and every Hide clears DataManager's
 * coupon data. OnBtnSummit checks the typed code locally before asking NetworkManager to fetch it.
 */
using System;
using Bratara;
using UnityEngine;

public sealed class UICoupon : H5Layer
{
    [SerializeField]
    private UILabel m_LabelOfCode;

    public override void DisposeObject()
    {

    }

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;
    }

    public override void OnEscapeEvent()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        SingletonGameObject<GameManager>.Instance.Pop<UICoupon>();
    }

    public override void Show()
    {
        base.Show();

        // Cleared on every Show, so a code typed on an earlier visit is not resubmitted.
        m_LabelOfCode.text = string.Empty;
    }

    public override void Hide()
    {
        base.Hide();

        SingletonObject<DataManager>.Instance.ClearCouponData();
    }

    public void OnBtnSummit()
    {
        // 빈문자열 체크..
        // 쿠폰 번호 최대 길이 체크..
        // 영문자와 숫자로만 되었는지 체크..
        var code = m_LabelOfCode.text.Trim();
        // The trimmed code is rejected with toast 900023 when it is empty, longer than
        // kCOUPON_LENGTH, or contains anything other than English letters and digits. For example,
        // " AB12 " trims to "AB12" and passes if it is within the length limit.
        if (string.IsNullOrEmpty(code) || code.Length > Constants.kCOUPON_LENGTH ||
            !ExtensionManager.IsEnglishAndNumber(code))
        {
            SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(900023);
            return;
        }

        // A code that DataManager already records as used is rejected with toast 900025, and no
        // network request is made.
        if (SingletonObject<DataManager>.Instance.HasUsedCoupon(code, null))
        {
            SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(900025);
            return;
        }


        SingletonObject<NetworkManager>.Instance.ReqGetCouponData(code);
	}
}
