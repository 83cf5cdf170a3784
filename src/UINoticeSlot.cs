/*
 * Shows one notice image and opens its Android link when tapped. UpdateUI first tries LoadTexture,
 * which looks under persistentDataPath for a JSON size file and a PNG file named from IMAGE_PATH.
 * Only if the JSON file is missing does it queue a download. After a successful download the bytes
 * become a texture, the texture is shown, and SaveTexture writes both files so later calls load
 * from disk. UpdateTexture sizes the widget and its collider to the image and notifies UINotice
 * with UpdateHeight. GetTextureHeight reports that height, or 0 when there is no texture.
 * DisposeObject frees the packet and the texture and destroys the object.
 */
using System;
using System.IO;
using UnityEngine;
using Bratara;

public class UINoticeSlot : H5Object
{
    [SerializeField]
    private BoxCollider m_BoxCollider;
    [SerializeField]
    private UITexture m_Texture;

    private NOTICE_DATA m_Data;
    private DownloadFilePacket m_Packet;

    public UINoticeSlot() { }

    public override void DisposeObject()
    {
        this.m_Data = null;
        // The packet is only still set if a download is pending or has failed.
        // ResponseDownloadDone clears it after a success.
        if (m_Packet != null) this.m_Packet.DisposePacket();
        // The texture was created by this slot with new Texture2D, so it is destroyed here along
        // with the object.
        Destroy(this.m_Texture.mainTexture);
        this.m_Texture.mainTexture = null;
        Destroy(CacheGameObject);
    }

    public void UpdateUI(NOTICE_DATA _data)
    {
        this.m_Data = _data;

        // On a cache hit no download is queued.
        if (LoadTexture()) return;

        // 이미지 로드
        this.m_Packet = new DownloadFilePacket(this.ResponseDownloadDone);
        this.m_Packet.SetPath(this.m_Data.IMAGE_PATH);
        SingletonGameObject<DownloadManager>.Instance.AddPacket(this.m_Packet);
    }

    #region Button Event
    public void OnBtn()
    {
        // Without a link, a tap does nothing.
        if (string.IsNullOrEmpty(this.m_Data.ANDROID_URL)) return;

        Application.OpenURL(this.m_Data.ANDROID_URL);
    }
    #endregion Button Event

    private void UpdateTexture(Texture2D _texture)
    {
        this.m_Texture.mainTexture = _texture;
        this.m_Texture.MakePixelPerfect();

        int width = m_Texture.mainTexture.width;
        int height = m_Texture.mainTexture.height;
        this.m_BoxCollider.size = new Vector2(width, height);
        // The center is moved down by half the height, so the box spans from the pivot downward.
        // For example, a height of 400 gives a center y of -200, covering 0 to -400.
        this.m_BoxCollider.center = new Vector2(0.0f, -(height * 0.5f));
        SingletonGameObject<GameManager>.Instance.Notify<UINotice>(UINotice.kNOTIFY.UpdateHeight);
    }

    private void ResponseDownloadDone(string _error, byte[] _bytes)
    {
        // A failed or empty download leaves the slot without an image and keeps m_Packet set.
        if (!string.IsNullOrEmpty(_error) || _bytes == null) return;

        // The starting size is taken from the widget. LoadImage then resizes the texture to the
        // decoded image.
        Texture2D texture = new Texture2D(m_Texture.width, m_Texture.height, TextureFormat.RGBA32, false);
        texture.LoadImage(_bytes);
        this.UpdateTexture(texture);

        // This runs after UpdateTexture, so the saved size is the decoded image's size.
        this.SaveTexture(this.m_Texture.mainTexture.width, this.m_Texture.mainTexture.height);
        this.m_Packet = null;
    }

    public int GetTextureHeight()
    {
        if (this.m_Texture.mainTexture == null) return 0;
        return this.m_Texture.mainTexture.height;
    }

    private void SaveTexture(int _width, int _height)
    {
        Texture2D texture = this.m_Texture.mainTexture as Texture2D;

        NOTICE_FILE_DATA fileData = new NOTICE_FILE_DATA();
        fileData.WIDTH = _width;
        fileData.HEIGHT = _height;
        fileData.IMAGE_PATH = this.GetImageFilePath();

        File.WriteAllText(this.GetFilePath(), JsonUtility.ToJson(fileData));
        File.WriteAllBytes(fileData.IMAGE_PATH, texture.EncodeToPNG());
    }

    private bool LoadTexture()
    {
        string file = this.GetFilePath();
        // The cache is judged only by the JSON file. The image file is then read with no check of
        // its own.
        if (!File.Exists(file)) return false;

        string json = File.ReadAllText(file);
        NOTICE_FILE_DATA fileData = JsonUtility.FromJson<NOTICE_FILE_DATA>(json);

        byte[] bytes = File.ReadAllBytes(GetImageFilePath());
        Texture2D texture = new Texture2D(fileData.WIDTH, fileData.HEIGHT, TextureFormat.RGBA32, false);
        texture.LoadImage(bytes);
        this.UpdateTexture(texture);

        return true;
    }

    private string GetFilePath()
    {
        string message = this.m_Data.IMAGE_PATH;
        // The name is IMAGE_PATH cut at its last ".png", then passed through LastOfSlashString.
        // For example, "a.png" is cut to "a" before that step.
        int index = this.m_Data.IMAGE_PATH.LastIndexOf(".png");
        if (index != -1)
        {
            message = this.m_Data.IMAGE_PATH.Substring(0, index);
        }
        message = ExtensionManager.LastOfSlashString(message);

        return Application.persistentDataPath + "/" + message;
    }

    private string GetImageFilePath()
    {
        // The image file shares the JSON file's name, with "_IMAGE" appended.
        return GetFilePath() + "_IMAGE";
    }
}
