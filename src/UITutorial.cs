/*
 * Runs a step-by-step tutorial from a JSON table: each step sets a caption on a padded background,
 * an optional arrow, and optionally a target object found under a screen position. That object is
 * moved under this layer for its step and returned to its original parent when the step changes or
 * the layer is disposed; clicking it or calling OnBtnNext advances. Past the last step the layer
 * pops itself, and disposal saves the tutorial as done.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Bratara;

public sealed class UITutorial : H5Layer
{
    public enum kNOTIFY
    {
        MoveToNext,
    }

    [SerializeField]
    private Vector2 kPADDING = new Vector2(20.0f, 20.0f);

    [SerializeField] private GameObject m_RootOfNextButton = null;
    [SerializeField] private UISprite m_SpriteOfArrow = null;
    [SerializeField] private UISprite m_SpriteOfTextBG = null;
    [SerializeField] private UILabel m_LabelOfText = null;

    private List<TUTORIAL_DATA> m_List = new List<TUTORIAL_DATA>();
    private Int32 m_nIndex = -1;
    private Camera m_Camera = null;
    private GameObject m_SelectObject = null;
    private Transform m_TransParentOfSelectObject = null;

    public override void DisposeObject()
    {
        DisposeSelectedObject();

        m_Camera = null;
        m_List.Clear();
        m_List = null;

        SingletonObject<PreferenceManager>.Instance.SaveInt(kLOCAL_DATA.Tutorial, 1);
        SingletonGameObject<GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.AttendanceCheck);
    }

    public override void Initialization()
    {
        base.Initialization();

        m_Camera = SingletonObject<UtilManager>.Instance.FindObject<Camera>(kTAG.MainCamera.ToString());

        // 튜토리얼 테이블 초기화.
        TextAsset textAsset = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(
            kBUNDLE_NAME.Scripts, "Scripts/TUTORIAL.json"
            );
        SimpleJSON.JSONArray array = SimpleJSON.JSON.Parse(textAsset.text).AsArray;

        Int32 count = array.Count;
        for (Int32 i = 0; i < count; ++i)
        {
            // Each array element is turned back into JSON text so JsonUtility can map it onto a
            // TUTORIAL_DATA.
            String strData = array[i].ToString();
            TUTORIAL_DATA tableData = JsonUtility.FromJson<TUTORIAL_DATA>(strData);
            m_List.Add(tableData);
        }

        m_nIndex = -1;
        OnBtnNext();
    }

    public override void Notify(Enum _value)
    {
        kNOTIFY result = _value.Parse<kNOTIFY>();
        switch (result)
        {
            case kNOTIFY.MoveToNext: OnBtnNext(); break;
        }
    }

    private void Update()
    {
        if (null == m_SelectObject)
            return;

        // A left-button press advances only when ContainsObject, checked with the main camera,
        // accepts the held target object.
        if (Input.GetMouseButtonDown(0x00))
        {
            Boolean isValid = SingletonObject<UtilManager>.Instance.ContainsObject(m_SelectObject, m_Camera);
            if (true == isValid)
                OnBtnNext();
        }
    }

    private void DisposeSelectedObject()
    {
        // The saved parent doubles as the marker that an object is held; without it there is
        // nothing to restore.
        if (null == m_TransParentOfSelectObject)
            return;

        m_SelectObject.transform.parent = m_TransParentOfSelectObject;
        ToggleButtonComponent(m_SelectObject);

        m_TransParentOfSelectObject = null;
        m_SelectObject = null;
    }

    public void OnBtnNext()
    {
        // The index is bumped before the check, so an empty list pops on the first call and a list
        // of three pops on the fourth.
        if (++m_nIndex == m_List.Count)
        {
            SingletonGameObject<GameManager>.Instance.Pop<UITutorial>();
            return;
        }

        TUTORIAL_DATA data = m_List[m_nIndex];

        // 텍스트 설정.
        m_LabelOfText.text = SingletonGameObject<TextManager>.Instance.GetText(data.SCRIPT);
        // With kPADDING (20, 20), a 200×40 label gets a 220×60 background.
        m_SpriteOfTextBG.SetDimensions(m_LabelOfText.width + (Int32)kPADDING.x, m_LabelOfText.height + (Int32)kPADDING.y);

        // 화살표 설정.
        if (0 != data.DIRECTION)
        {
            Single angle = 0.0f;
            // Direction 0x02 turns the arrow to -180°, 0x04 to -90°, and any other nonzero value
            // leaves it at 0°.
            switch (data.DIRECTION)
            {
                // 아래.
                case 0x02: angle = -180.0f; break;
                // 좌측.
                case 0x04: angle = -90.0f; break;
            }

            m_SpriteOfArrow.cachedTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
            m_SpriteOfArrow.cachedTransform.localPosition = new Vector3(data.POS_X, data.POS_Y);
            m_SpriteOfArrow.enabled = true;
        }
        else
        {
            m_SpriteOfArrow.enabled = false;
        }

        // 터치 오브젝트 설정.
        Vector2 pos = new Vector2(data.TARGET_POS_X, data.TARGET_POS_Y);
        Vector2 inputPos = SingletonObject<UtilManager>.Instance.UIPosToInputPos(pos);
        if (pos != Vector2.zero && inputPos != Vector2.zero)
        {
            m_RootOfNextButton.SetActive(false);

            GameObject targetObject = SingletonObject<UtilManager>.Instance.GetTouchObject(m_Camera, inputPos, String.Empty);
            // When consecutive steps point at the same object it stays held and reparented,
            // skipping the release and re-toggle.
            if (m_SelectObject == targetObject)
            {
                m_RootOfNextButton.SetActive(true);
                return;
            }

            DisposeSelectedObject();

            m_SelectObject = targetObject;
            // The original parent must be saved before moving the object under this layer, since
            // DisposeSelectedObject puts it back there.
            m_TransParentOfSelectObject = m_SelectObject.transform.parent;
            m_SelectObject.transform.parent = CacheTransform;
            ToggleButtonComponent(m_SelectObject);

            m_RootOfNextButton.SetActive(true);
        }
        else
        {
            DisposeSelectedObject();
        }
    }

    /// <summary>
    /// Called once when an object is taken and once when it is released, so the two flips of the
    /// button components' enabled state cancel out; the deactivate-reactivate cycle makes Unity
    /// rerun their OnDisable and OnEnable.
    /// </summary>
    private void ToggleButtonComponent(GameObject _obj)
    {
        UIButtonOffset offset = _obj.GetComponent<UIButtonOffset>();
        if (null != offset)
            offset.enabled = !offset.enabled;

        UIButton button = _obj.GetComponent<UIButton>();
        if (null != button)
            button.enabled = !button.enabled;

        _obj.SetActive(false);
        _obj.SetActive(true);
    }
}
