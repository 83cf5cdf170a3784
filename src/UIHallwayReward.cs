/*
 * Displays a reward item with its icon and a bracketed label of name and quantity. Every public
 * UpdateUI overload reduces its data to an item code and a quantity. The list overload keeps the
 * list and an index, so each OnBtn press replays the animation and shows the next entry. Once the
 * list is used up, or after a single item, OnBtn pops the layer.
 */
using UnityEngine;
using Bratara;
using System.Collections.Generic;
using System.Text;

public sealed class UIHallwayReward : H5Layer
{
    [SerializeField] UISprite m_SpriteOfCommonItem = null;
    [SerializeField] UISprite m_SpriteOfPuzzleItem = null;
    [SerializeField] UILabel m_LabelOfItemName = null;
    [SerializeField] UILabel m_LabelOfDesc = null;
    [SerializeField] UILabel m_LabelOfItemDesc = null;
    [SerializeField] Animation m_Animation = null;

    /// <summary>
    /// Index of the next list entry to show. UpdateListUI advances it after reading.
    /// </summary>
    int m_nIndex = 0;
    List<ITEM_DATA> m_List = null;

	public UIHallwayReward() { }

    public override void DisposeObject()
    {
        if( m_List != null ) m_List.Clear();
    }

	public override void Initialization()
	{
		base.Initialization();
        EscapeEvent = true;
	}

    void UpdateUI(int _itemCode, int _qty)
    {
        m_LabelOfDesc.enabled = false;
        m_LabelOfItemDesc.enabled = false;

        // Integer division puts codes 9000 to 9999 on the puzzle atlas. For example, 9012 / 1000
        // is 9, while 1500 / 1000 is 1 and uses the common sprite.
        if((_itemCode / 1000) == 9)
        {
            m_SpriteOfPuzzleItem.atlas = SingletonGameObject<ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Puzzle");
            m_SpriteOfPuzzleItem.spriteName = "ITEM_" + _itemCode;
            m_SpriteOfPuzzleItem.MakePixelPerfect();

            m_SpriteOfPuzzleItem.enabled = true;
            m_SpriteOfCommonItem.enabled = false;
        }
        else
        {
            m_SpriteOfCommonItem.spriteName = "ITEM_" + _itemCode;
            m_SpriteOfCommonItem.MakePixelPerfect();

            m_SpriteOfCommonItem.enabled = true;
            m_SpriteOfPuzzleItem.enabled = false;

            List<OBJECT_DATA> dataList = SingletonObject<DataManager>.Instance.ObjectData;
            for(int i = 0, count = dataList.Count; i < count; ++i)
            {
                OBJECT_DATA _data = dataList[i];
                // Only the first matching object entry counts, and the match also reveals the
                // description label.
                if(_data.CODE != _itemCode) continue;

                // 업적[복도 보상] #E
                SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.GetHallwayReward);
                // 업적[복도 보상] #X

                m_LabelOfDesc.enabled = true;
                break;
            }
        }

        StringBuilder sb = new StringBuilder();
        sb.Append("[");
        sb.Append(SingletonGameObject<TextManager>.Instance.GetText(_itemCode));
        sb.Append("x");
        // For quantity 3 the label ends in "x3]", with no space before the count.
        sb.Append(_qty);
        sb.Append("]");
        m_LabelOfItemName.text = sb.ToString();
    }

    void UpdateListUI()
    {
        ITEM_DATA _data = m_List[m_nIndex++];
        UpdateUI(_data.ITEM_CODE, _data.QTY);
    }

    public void UpdateUI(ITEM_DATA _data)
    {
        UpdateUI(_data.ITEM_CODE, _data.QTY);
    }

    public void UpdateUI(List<ITEM_DATA> _list)
    {
        m_nIndex = 0;
        m_List = _list;
        UpdateListUI();
    }

    public void UpdateUI(OBJECT_RAND_DATA _data)
    {
        UpdateUI(_data.ITEM_CODE, _data.QTY);
    }

    public void UpdateUI(OBJECT_DATA _data)
    {
        UpdateUI(_data.CODE, 1);
    }

    public void OnBtn()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.GetItem);

        // With three entries, UpdateUI shows entry 0 and leaves the index at 1. The next two
        // presses show entries 1 and 2, and the third press pops the layer.
        if(m_List != null && m_List.Count > m_nIndex)
        {
            m_Animation.Play();
            UpdateListUI();
            return;
        }

        SingletonGameObject<GameManager>.Instance.Pop<UIHallwayReward>();
    }
}
