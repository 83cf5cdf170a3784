/*
 * Fills the sibling UIPopupList with the known localization languages, selects the current one,
 * and writes the player's later choice back to Localization.language.
 */
using UnityEngine;

/// <summary>
/// Automatically sets the value of the UIPopupList to be the current language.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
    UIPopupList mList;

    void Awake()
    {
        mList = GetComponent<UIPopupList>();
        Refresh();
    }

    void Start()
    {
        // Subscribing here in Start, after Awake's Refresh has already set the initial value,
        // keeps that first assignment from running through this handler.
        EventDelegate.Add(mList.onChange, delegate ()
        {
            Localization.language = UIPopupList.current.value;
        });
    }

    public void Refresh()
    {
        if (mList != null && Localization.knownLanguages != null)
        {
            mList.Clear();

            for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
                mList.items.Add(Localization.knownLanguages[i]);

            mList.value = Localization.language;
        }
    }
}
