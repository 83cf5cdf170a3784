/*
 * Language picker layer. The Korean button writes the language name into the config and restarts
 * the game through the Initialization object.
 */
using System;
using Bratara;
using UnityEngine;

public sealed class UILanguage : H5Layer
{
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
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);
        SingletonGameObject<GameManager>.Instance.Pop<UILanguage>();
    }

    public void OnBtnEN()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
    }

    public void OnBtnKR()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        // Stores the enum member's name, "Korean", as a string in the config.
        SaveLangauge(SystemLanguage.Korean.ToString());
    }

    private void SaveLangauge(string _langauge)
    {
        CONFIG_DATA configData = SingletonObject<DataManager>.Instance.GetConfigData();
        // Picking the language that is already stored returns without saving or restarting.
        // Otherwise the new value is saved before RestartGame is called.
        if (configData.LANGUAGE.Equals(_langauge)) // String 비교
            return;

        configData.LANGUAGE = _langauge;

        SingletonObject<DataManager>.Instance.SaveConfigData();
        var initialization = SingletonObject<UtilManager>.Instance.FindObject<Initialization>(kTAG.Initialization.ToString());
        initialization.RestartGame();
	}
}
