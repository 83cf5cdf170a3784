/*
 * One puzzle piece whose item index ties its sprite colour and counts to the inventory in
 * DataManager.
 */
using Bratara;
using UnityEngine;

public sealed class UIDiaryPuzzlePiece : H5Object
{
    [SerializeField] private Color kDISABLE_COLOR;
    [SerializeField] private int m_nIndex;
    [SerializeField] private UISprite m_Sprite;
    
    #region Override Methods
    public override void DisposeObject()
    {

    }
    #endregion

    #region Public Methods
    public void UpdateUI()
    {
        m_Sprite.color = HasPiece() ? Color.white : kDISABLE_COLOR;
    }

    public int GetIndex()
    {
        return m_nIndex;
    }

    public bool HasPiece()
    {
        return DataManager.Instance.HasItem(m_nIndex, 1);
    }

    public int GetDuplicationCount()
    {
        // Counts copies beyond the first: 3 gives 2, while 0 or 1 give 0.
        int nCount = DataManager.Instance.GetItemCount(m_nIndex);
        if (nCount <= 1)
            return 0;

        return nCount - 1;
    }
    #endregion
}
