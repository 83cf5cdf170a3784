/*
 * Extension helpers: enum conversion by name or number, string checks and joining, thousands
 * formatting, path slashes, and Unix-epoch millisecond conversion.
 */
namespace Bratara
{
	using System;
	using System.Text;
	using System.Text.RegularExpressions;
	using UnityEngine;


	public static class ExtensionManager
	{
		public static T Parse<T>(this Enum _e)
		{
			return (T)Enum.Parse(typeof(T), _e.ToString());
		}

		/// <summary>
		/// Enum.Parse accepts numeric text, so e.g. 5 becomes the value 5 of T even when T defines
		/// no member with that value.
		/// </summary>
		public static T Parse<T>(this int _value)
		{
			return (T)Enum.Parse(typeof(T), _value.ToString());
		}

		public static T Parse<T>(this string _value)
		{
			return (T)Enum.Parse(typeof(T), _value);
		}

		/// <summary>
		/// True only when the text holds at least one ASCII letter and at least one digit; other
		/// characters are allowed, so "ab1!" passes and "abc" fails.
		/// </summary>
		public static bool IsEnglishAndNumber(this string _text)
		{
			Regex English = new Regex("[a-zA-Z]");
			if (!English.IsMatch(_text))
				return false;

			Regex Number = new Regex("[0-9]");
			if (!Number.IsMatch(_text))
				return false;

			return true;
		}

		public static string Append(this string _text, params string[] _arr)
		{
			StringBuilder builder = new StringBuilder();

			if (!string.IsNullOrEmpty(_text))
				builder.Append(_text);

			for (int i=0, length = _arr.Length; i<length; ++i)
				builder.Append(_arr[i]);

			return builder.ToString();
		}

		/// <summary>
		/// "1234567" becomes "1,234,567" under a culture that groups digits with commas; text that
		/// is not an Int32, such as "12.5", is returned unchanged.
		/// </summary>
		public static string ParseToCashFormat(this string _text)
		{
			int _outValue = 0;
			if (!int.TryParse(_text, out _outValue))
				return _text;

			return string.Format("{0:#,##0}", _outValue);
		}

		public static void Clear(this StringBuilder _sb)
		{
			int _length = _sb.Length;
			_sb.Remove(0, _length);
		}

		/// <summary>
		/// Returns the text after the last slash: "a/b/c" gives "c", and "a/b/" gives an empty
		/// string.
		/// </summary>
		public static string LastOfSlashString(this string _text)
		{
			string[] _lists = _text.Split('/');
			int _length = _lists.Length;

			if (_length == 0)
				return _text;

			return _lists[_length - 1];
		}

		public static string AppendLastSlash(this string _text)
		{
			if (string.IsNullOrEmpty(_text))
				return string.Empty;
			
			int _length = _text.Length;
			if (_text[_length - 1].Equals('/'))
				return _text;

			return _text + "/";
		}

		/// <summary>
		/// ToUniversalTime treats dates of Unspecified kind as local before the difference from the
		/// epoch is taken.
		/// </summary>
		public static long ParseToEpoch(this DateTime _date)
		{
			DateTime _dateTimeCompare = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return Convert.ToInt64((_date.ToUniversalTime() - _dateTimeCompare).TotalMilliseconds);
		}

		/// <summary>
		/// Adds _ms to the Unix epoch and returns the result as UTC, so 0 gives the epoch itself.
		/// </summary>
		public static DateTime ParseToLocalTime(this long _ms)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(_ms).ToUniversalTime();
		}
	}
}
