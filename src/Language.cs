using System;
using System.Globalization;

namespace bririlin.unity.ui
{
	/// <summary>
	/// The current language is the UI culture. This part holds no translation table, so the
	/// translations give the text back as it is.
	/// </summary>
	public static class Language
	{
		public static bool Japanese()
		{
			return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja";
		}
		
		public static bool IsJapaneseStyleTextLayout()
		{
			return Japanese();
		}
		
		public static string LT(string text)
		{
			return text;
		}
		
		public static string TranslateText(string text, bool flag)
		{
			return text;
		}
	}
}
