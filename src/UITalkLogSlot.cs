/*
 * Fills one talk-log entry, which UITalkLog takes from PoolManager and DisposeObject pushes back.
 * UpdateUI shows a face icon for name codes 1 to 5. It puts the bubble on the right for the
 * player's nickname, code 12 and narration (code 0), and on the left otherwise. It then sizes the
 * background to the text and raises the name and icon with it. UpdateCollider sets the collider
 * whose height GetHeight reports for spacing.
 */
using UnityEngine;
using Bratara;
public sealed class UITalkLogSlot : Bratara.H5Object
{
    [SerializeField] private Color kDEFAULT_COLOR;
    [SerializeField] private Color kMONOLOGUE_COLOR;
    [SerializeField] private UISprite m_SpriteOfCharIcon = null;
    [SerializeField] private UISprite m_SpriteOfTalkBG = null;
    [SerializeField] private UILabel m_LabelOfName = null;
    [SerializeField] private UILabel m_LabelOfTalk = null;
    [SerializeField] private BoxCollider m_BoxCollider = null;

    private Vector3 m_vNamePosition = Vector3.zero;
    private Vector3 m_vFacePosition = Vector3.zero;
    public UITalkLogSlot() : base() { }
    public override void DisposeObject()
    {
        m_SpriteOfTalkBG.SetDimensions(m_SpriteOfTalkBG.width, 10);
        PoolManager.Instance.Push<UITalkLogSlot>(CacheGameObject);
    }
    public void UpdateUI(int _nameCode, string _talk)
    {
        // The first call stores the name and icon positions as baselines for the raise below; a
        // zero vector marks them as not yet stored.
        if (m_vNamePosition == Vector3.zero)
        {
            m_vNamePosition = m_LabelOfName.cachedTransform.localPosition;
            m_vFacePosition = m_SpriteOfCharIcon.cachedTransform.localPosition;
        }

        if (1 <= _nameCode && _nameCode <= 5)
        {
            m_SpriteOfCharIcon.spriteName = "MAP_FACE_" + _nameCode.ToString();
            m_SpriteOfCharIcon.enabled = true;
        }
        else
        {
            m_SpriteOfCharIcon.enabled = false;
        }


        Vector3 prevBGPos = m_SpriteOfTalkBG.cachedTransform.localPosition;
        Vector3 prevTalkPos = m_LabelOfTalk.cachedTransform.localPosition;
        Vector3 prevNamePos = m_LabelOfName.cachedTransform.localPosition;

        bool bMove = false;

        if (_nameCode == Constants.kREPLACE_USER_NICK || _nameCode == 12 || _nameCode == 0)
        {
            bMove = m_SpriteOfTalkBG.pivot != UIWidget.Pivot.BottomRight;
            m_SpriteOfTalkBG.pivot = UIWidget.Pivot.BottomRight;
            m_LabelOfTalk.pivot = UIWidget.Pivot.BottomRight;
            m_LabelOfName.pivot = UIWidget.Pivot.BottomRight;

            m_LabelOfName.text = (_nameCode == Constants.kREPLACE_USER_NICK) ? DataManager.Instance.GetGameData().NICK : TextManager.Instance.GetText(_nameCode);
        }
        else
        {
            bMove = m_SpriteOfTalkBG.pivot != UIWidget.Pivot.BottomLeft;
            m_SpriteOfTalkBG.pivot = UIWidget.Pivot.BottomLeft;
            m_LabelOfTalk.pivot = UIWidget.Pivot.BottomLeft;
            m_LabelOfName.pivot = UIWidget.Pivot.BottomLeft;

            m_LabelOfName.text = TextManager.Instance.GetText(_nameCode);
        }

        m_LabelOfName.enabled = (_nameCode != 0) ? true : false;

        // bMove is true only when the side changes, and the x positions are then negated to mirror
        // the layout, so a background at x = −300 moves to 300. A reused slot that stays on the
        // same side keeps its positions.
        if (bMove)
        {
            m_SpriteOfTalkBG.cachedTransform.localPosition = new Vector3(-prevBGPos.x, prevBGPos.y);
            m_LabelOfTalk.cachedTransform.localPosition = new Vector3(-prevTalkPos.x, prevTalkPos.y);
            m_LabelOfName.cachedTransform.localPosition = new Vector3(-prevNamePos.x, prevNamePos.y);
        }

        m_LabelOfTalk.text = _talk;
        m_LabelOfTalk.color = (_nameCode == 0) ? kMONOLOGUE_COLOR : kDEFAULT_COLOR;
        // A 200 × 50 label gives a 240 × 65 background.
        m_SpriteOfTalkBG.SetDimensions(m_LabelOfTalk.width + 40, m_LabelOfTalk.height + 15);

        int nTalkHeight = m_LabelOfTalk.height - 25;
        // The name and icon rise from their baselines by the background height minus 40, so a
        // 65-high background lifts them by 25.
        m_LabelOfName.cachedTransform.localPosition = new Vector3(m_LabelOfName.cachedTransform.localPosition.x, m_vNamePosition.y + m_SpriteOfTalkBG.height - 40f);
        m_SpriteOfCharIcon.cachedTransform.localPosition = new Vector3(m_vFacePosition.x, m_vFacePosition.y + m_SpriteOfTalkBG.height - 40f);
    }
    public void UpdateCollider(float _addColliderHeight)
    {
        NGUITools.UpdateWidgetCollider(m_BoxCollider);
        var vSize = m_BoxCollider.size;
        m_BoxCollider.center = new Vector3(0f, m_BoxCollider.center.y);
        // The width becomes the truncated screen width and the height becomes the fitted height
        // plus the given padding, centered at x = 0.
        m_BoxCollider.size = new Vector3((int)GameManager.Instance.GameScreenSize.x, vSize.y + _addColliderHeight);
    }
    public float GetHeight()
    {
        return m_BoxCollider.size.y;
    }
}
