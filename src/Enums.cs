/// <summary>
/// Shared enums. Member names are data: the code uses ToString() as clip names, bundle names,
/// tags, PlayerPrefs keys, analytics events and achievement keys.
/// </summary>
public enum kSOUND_EFFECT
{
	Caution,
	ChoiceConfirm,
	ChoiceFail,
	ChoiceSuccess,
	GetItem,
	Hint,
	Purchase,
	PurchaseRuby,
	Touch_01,
	Touch_02,
}

/// <summary>
/// Lower-cased, the names are the asset bundle names.
/// </summary>
public enum kBUNDLE_NAME
{
	Atlas,
	Scripts,
	Sound,
	Textures,
}

/// <summary>
/// Paired by position with the rows of Scripts/ACHIEVEMENT.json, so the order must match the file.
/// </summary>
public enum kACHIEVEMENT
{
	AllDiaryCollection,
	BuyAllClothes,
	BuyClothes,
	BuySpecialDistractor,
	CompleteSelector,
	EntryEpisode6,
	EntryEpisode11,
	EntryEpisode16,
	EntryEpisode21,
	FailurSelector,
	FinishedCritical1,
	FinishedCritical2,
	FinishedCritical3,
	FinishedNormalEnding,
	FinishedYSEnding,
	FinishedSWEnding,
	FinishedJGEnding,
	FinishedYHEnding,
	FinishedSMEnding,
	GetHallwayReward,
	UseTicket,
}

/// <summary>
/// Unity tags of the scene objects.
/// </summary>
public enum kTAG
{
	AudioSourceForBGM,
	AudioSourceForEffect,
	Initialization,
	InputTouchObject,
	MainCamera,
	UIRoot,
}

public enum kAD
{
	Banner,
	Interstitial,
	GetRuby,
	QuestReduction,
	QuestChange,
	FreeHint,
	FreeObject,
}

/// <summary>
/// Analytics event names.
/// </summary>
public enum kTRACKING_NAME
{
	Ad_Video_Obtain_Hint,
	Ad_Video_Obtain_Ruby,
	Reduction_Quest_Ad_View,
	Reduction_Quest_Use_Ruby,
	First_Purchase,
	Episode_Start,
	Episode_Escape,
	Episode_End,
	Hint_Use,
	Hint_Not_Used,
	Choice_Buy,
	Choice_Ad_View,
	Buy_Critical_1_Clothes,
	Buy_Critical_2_Clothes,
	Buy_Critical_3_Clothes,
	Purchase,
}

public enum kANALYTICS
{
	CallFAQ,
}

/// <summary>
/// Character codes, one member per character in order (Enum.GetValues walks them).
/// </summary>
public enum kCHAR_CODE
{
	CHAR_101 = 101,
	CHAR_102,
	CHAR_103,
	CHAR_104,
	CHAR_105,
}

/// <summary>
/// Stored as int in CONFIG_DATA.LOGIN_TYPE, so the values must not change.
/// </summary>
public enum kLOGIN_TYPE
{
	None = 0,
	Guest,
	Google,
	Facebook,
	Twitter,
}

/// <summary>
/// PlayerPrefs keys.
/// </summary>
public enum kLOCAL_DATA
{
	FailurDistractor,
	SuccessDistractor,
	Tutorial,
}

/// <summary>
/// Matches SHOP_DATA.PAY_WAY.
/// </summary>
public enum kPAY_WAY
{
	Twitter = 3,
	Facebook = 4,
}

/// <summary>
/// Text codes that are not written as numbers in the code.
/// </summary>
public static class E_TEXT
{
	public const int ERROR_ADMIN_INFORMATION = 911000;
}

namespace Stores
{
	/// <summary>
	/// Item codes, used as ITEM_LIST/{code}.
	/// </summary>
	public enum kITEM_CODE
	{
		Ruby = 5001,
		Remove_Ads = 6000,
	}

	/// <summary>
	/// LOG/TAG names.
	/// </summary>
	public enum kLOG
	{
		SpendItem,
		ObtainAdsReward,
		ObtainItem,
		BuySpinOff,
		BuyObjectOrSelect,
		BuyPurchase,
		BuyCloths,
		ObtainAttendance,
		QuestChange,
		QuestReduction,
		ObtainQuest,
		SendGift,
		ExchangePuzzle,
	}

	public enum kBoolean
	{
		N = 0,
		Y = 1,
	}
}
