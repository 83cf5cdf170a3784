// Stand-in for NGUI's Localization: the current language name; no localization file, so no known languages.
public static class Localization
{
	private static string mLanguage = "English";

	public static string[] knownLanguages
	{
		get { return null; }
	}

	public static string language
	{
		get { return mLanguage; }
		set { mLanguage = value; }
	}
}
