/*
 * A ScriptableObject asset that holds per-code sprite offsets for clothes, main accessories, sub
 * accessories and faces, along with upper-body records. Each position getter does a linear Find by
 * CODE and returns Vector2.zero when nothing matches, so a missing code looks the same as a real
 * zero offset. Item descriptions come from the text manager, not from this asset. Upper-body
 * records can be looked up by character code or picked at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CharacterConstants.
/// </summary>
public sealed class CharacterConstants : ScriptableObject
{
    [SerializeField] private List<POS_DATA> m_ClothesPosition = null;
    [SerializeField] private List<POS_DATA> m_MainAccPosition = null;
    [SerializeField] private List<POS_DATA> m_SubAccPosition = null;
    [SerializeField] private List<POS_DATA> m_ListOfFacePos = null;
    [SerializeField] private List<UPPER_BODY_DATA> m_ListOfBodyUpper = null;

    /// <summary>
    /// 내 의상 좌표 가져 오기.
    /// </summary>
    /// <returns>The clothes position.</returns>
    /// <param name="_code">Code.</param>
    public Vector2 GetMyClothesPos(int _code)
    {
        POS_DATA data;
        // Find returns the first match, so if a code appears twice in the serialized list, the
        // earlier entry wins.
        data = m_ClothesPosition.Find(list => list.CODE == _code);

        if (data == null)
        {
            return Vector2.zero;
        }

        return data.POS;
    }

    /// <summary>
    /// 내 장신구 좌표 가져 오기.
    /// </summary>
    /// <returns>The accessory position.</returns>
    /// <param name="_code">Code.</param>
    public Vector2 GetMainAccPos(int _code)
    {
        POS_DATA data;
        data = m_MainAccPosition.Find(list => list.CODE == _code);

        if (data == null)
        {
            return Vector2.zero;
        }

        return data.POS;
    }

    public Vector2 GetSubAccPos(int _code)
    {
        POS_DATA data;
        data = m_SubAccPosition.Find(list => list.CODE == _code);

        if (data == null)
        {
            return Vector2.zero;
        }

        return data.POS;
    }

    /// <summary>
    /// 표정 좌표 가져오기.
    /// </summary>
    /// <param name="_code">Code.</param>
    public Vector2 GetFacePos(int _code)
    {
        POS_DATA data;
        data = m_ListOfFacePos.Find(list => list.CODE == _code);

        if (data == null)
        {
            return Vector2.zero;
        }

        return data.POS;
    }

    /// <summary>
    /// 아이템 설명 불러오기.
    /// </summary>
    /// <returns>The item desc.</returns>
    public string GetItemDesc(int _code)
    {
        // The description text id is the item code times 100 plus 2. For example, item 1003 reads
        // text 100302.
        int code = _code * 100 + 2;
        return Bratara.SingletonGameObject<TextManager>.Instance.GetText(code);
    }

    public UPPER_BODY_DATA GetRndUpperData()
    {
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // Count-1. On an empty list Range returns 0, and indexing then throws
        // ArgumentOutOfRangeException.
        int nRandomIndex = UnityEngine.Random.Range(0, m_ListOfBodyUpper.Count);
        return m_ListOfBodyUpper[nRandomIndex];
    }

    public UPPER_BODY_DATA GetUpperData(int _charCode)
    {
        // Returns null when no record has this code, unlike the position getters, which fall back
        // to zero.
        return m_ListOfBodyUpper.Find(data => data.CODE == _charCode);
    }

    /// <summary>
    /// POS_DATA.
    /// </summary>
    [Serializable]
    public sealed class POS_DATA
    {
        public int CODE;
        public Vector2 POS;
    }

    [Serializable]
    public sealed class UPPER_BODY_DATA
    {
        public int CODE;
        public int BODY;
        public int FACE;
        public Vector2 POS;
    }
}
