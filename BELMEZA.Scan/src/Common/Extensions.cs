using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Essentials;
using BELMEZA.Scan.Communication;

namespace BELMEZA.Scan
{
	/// <summary>
	/// Small helpers the models and page models share.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Null for a null or empty sequence, so "nothing" is sent as a missing JSON field.
		/// </summary>
		public static List<T> toListNull<T>(this IEnumerable<T> source)
		{
			var list = source?.ToList();
			return list?.Count > 0 ? list : null;
		}

		public static T[] toArrayNull<T>(this IEnumerable<T> source)
		{
			var array = source?.ToArray();
			return array?.Length > 0 ? array : null;
		}

		public static SortedSet<T> toSortedSetNull<T>(this IEnumerable<T> source)
		{
			var set = source == null ? null : new SortedSet<T>(source);
			return set?.Count > 0 ? set : null;
		}

		public static IEnumerable<T> whereIf<T>(this IEnumerable<T> source, bool condition, Func<T, bool> predicate)
		{
			return condition ? source.Where(predicate) : source;
		}

		public static string cut(this string text, int maxLength)
		{
			return text != null && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}

		public static bool IsNotNullOrEmpty(this string text)
		{
			return !string.IsNullOrEmpty(text);
		}

		public static Tristate Tristate(this bool value)
		{
			return value ? BELMEZA.Scan.Tristate.Yes : BELMEZA.Scan.Tristate.No;
		}

		/// <summary>
		/// Only Yes is true; DontCare counts as false.
		/// </summary>
		public static bool Bool(this Tristate value)
		{
			return value == BELMEZA.Scan.Tristate.Yes;
		}
	}

	/// <summary>
	/// Crash report helpers.
	/// </summary>
	public static class dw
	{
		/// <summary>
		/// Attaches an object to a crash report as its JSON text.
		/// </summary>
		public static ErrorAttachmentLog ErrorAttachment(object data)
		{
			return ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(data, cBtCommunication.JsonSettings), (data?.GetType().Name ?? "null") + ".json");
		}
	}

	public static class otExtender
	{
		public static string name(objectT ot)
		{
			return ot.ToString();
		}
	}

	public static class PreferenceKeys
	{
		public static void saveStringPreference(string key, string value)
		{
			Preferences.Set(key, value, "BELMEZA.scan");
		}
	}
}

namespace BELMEZA.Scan.Casting
{
	public static class StringBuilderExtensions
	{
		public static StringBuilder appendLine(this StringBuilder builder, string format, params object[] args)
		{
			return builder.AppendLine(string.Format(format, args));
		}
	}
}
