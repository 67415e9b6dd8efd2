// Stand-in for the maker's framework (Five): the game's texts by key and language. The table is the
// tab-separated text asset Resources/Localization (a "key" column, then one column per language
// code); a language without its own text shows English.
using System.Collections.Generic;
using UnityEngine;

namespace Five
{
	public class Localization : MonoBehaviour
	{
		const string TablePath = "Localization";
		const string DefaultLanguage = "EN";
		static Dictionary<string, Dictionary<string, string>> table;
		static string current = DefaultLanguage;

		public static void ChangeLanguage(string code) => current = code;

		public static string GetCurrentLanguageName() => current;

		/// <summary>The text of the key in the current language, with {name} replaced by args[name].</summary>
		public static string GetText(string key, Dictionary<string, string> args = null)
		{
			if (table == null)
				table = ReadTable();
			if (!(table.TryGetValue(current, out Dictionary<string, string> texts) && texts.TryGetValue(key, out string text) && text.Length > 0)
				&& !table[DefaultLanguage].TryGetValue(key, out text))
				text = key;
			if (args != null)
				foreach (KeyValuePair<string, string> arg in args)
					text = text.Replace("{" + arg.Key + "}", arg.Value);
			return text;
		}

		internal static void Reset() => current = DefaultLanguage;

		static Dictionary<string, Dictionary<string, string>> ReadTable()
		{
			Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>();
			string[] lines = Resources.Load<TextAsset>(TablePath).text.Replace("\r", "").Split('\n');
			string[] languages = lines[0].Split('\t');
			for (int c = 1; c < languages.Length; c++)
				result[languages[c]] = new Dictionary<string, string>();
			for (int l = 1; l < lines.Length; l++)
			{
				string[] cells = lines[l].Split('\t');
				for (int c = 1; c < cells.Length && c < languages.Length; c++)
					result[languages[c]][cells[0]] = cells[c].Replace("\\n", "\n");
			}
			return result;
		}
	}

	public static class LocalizationExtensions
	{
		public static string GetText(this string key, Dictionary<string, string> args = null) => Localization.GetText(key, args);
	}
}
