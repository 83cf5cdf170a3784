/*
 * Overlay that shows a progress sprite while Firebase, ad loading or download callbacks report a
 * connection, revealing the sprite only once it has been shown for kDELAY_TIME seconds.
 * Initialization hooks the Firebase and ad callbacks, Notify attaches or detaches the download
 * callback, and DisposeObject clears all three. Each callback routes through UpdateState, which
 * maps true to Show and false to Hide.
 */
using System;
using UnityEngine;
using Bratara;

public class UINetworkProgress : H5Layer
{
    public enum kNOTIFY
    {
        ConnectDownloadProgress,
        DisconnectDownloadProgress,
    }

    [SerializeField]
    float kDELAY_TIME = 0.15f;

    [SerializeField] private UISprite m_SpriteProgress = null;

    Single m_fShowTime = 0.0f;

    public override void DisposeObject()
    {
        SingletonGameObject<FirebaseManager>.Instance.SetOnConnectedDB(null);
        SingletonGameObject<DownloadManager>.Instance.SetOnConnected(null);
        SingletonGameObject<AdmobManager>.Instance.SetOnLoadAds(null);
    }

    public override void Notify(Enum _value)
    {
        kNOTIFY notify = _value.Parse<kNOTIFY>();
        switch (notify)
        {
            case kNOTIFY.ConnectDownloadProgress:
                SingletonGameObject<DownloadManager>.Instance.SetOnConnected(UpdateState);
                break;

            case kNOTIFY.DisconnectDownloadProgress:
                SingletonGameObject<DownloadManager>.Instance.SetOnConnected(null);
                break;
        }
    }

    private void Update()
    {
        m_fShowTime += Time.deltaTime;
        // With the default 0.15 s, a connection that ends within that time hides the layer before
        // the sprite's alpha is ever raised.
        if (m_fShowTime <= kDELAY_TIME)
            return;

        m_SpriteProgress.alpha = 1.0f;
    }


    public override void Initialization()
    {
        base.Initialization();
        
        EscapeEvent = true;
        TopCheckable = false;

        SingletonGameObject<FirebaseManager>.Instance.SetOnConnectedDB(UpdateState);
        SingletonGameObject<AdmobManager>.Instance.SetOnLoadAds(UpdateState);
        Hide();
    }

    public override void Show()
    {
        // Repeated connect callbacks while already visible return here, so the delay timer is not
        // restarted.
        if (true == CacheGameObject.activeSelf)
            return;

        m_fShowTime = 0.0f;
        m_SpriteProgress.alpha = 0.0f;
        base.Show();
    }
    public override void Hide()
    {
        m_SpriteProgress.alpha = 0.0f;
        base.Hide();
    }

    public override void OnEscapeEvent()
    {
    }

    private void UpdateState(Boolean _connect)
    {
        if (true == _connect)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }
}
