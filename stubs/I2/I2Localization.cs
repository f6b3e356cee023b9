// Stand-in for I2 Localization: the terms come from the game's own source, I2Languages.csv beside the
// program (a Key column and one column a language).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static List<string[]> rows;
		static string currentLanguage;
		static readonly string[] rightToLeftLanguages = { "Arabic", "Hebrew", "Persian", "Urdu" };

		static List<string[]> Rows
		{
			get
			{
				if (rows == null)
					rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "I2Languages.csv")).Where(l => l.Length > 0).Select(SplitCsv).ToList();
				return rows;
			}
		}

		/// <summary>
		/// The first language of the source until another is chosen.
		/// </summary>
		public static string CurrentLanguage
		{
			// Defaults to the source's first language, where I2 starts from a saved choice or the
			// device's language.
			get { return currentLanguage ?? Rows[0][1]; }
			// Only stores the name, unlike I2, which also saves the choice and relocalizes every
			// shown text; nothing here is updated or kept.
			set { currentLanguage = value; }
		}

		public static bool IsRight2Left
		{
			get { return rightToLeftLanguages.Contains(CurrentLanguage); }
		}

		public static List<string> GetAllLanguages()
		{
			return Rows[0].Skip(1).ToList();
		}

		/// <summary>
		/// Puts a line into display order for a right-to-left language.
		/// </summary>
		public static string ApplyRTLfix(string line)
		{
			// Reverses every character, so digits and Latin words in the line come out backwards
			// too; I2's own fix also shapes Arabic letters and keeps such runs in order.
			char[] chars = line.ToCharArray();
			Array.Reverse(chars);
			return new string(chars);
		}

		/// <summary>
		/// The term in the current language, falling back to the first language; null for an unknown
		/// term.
		/// </summary>
		internal static string GetTranslation(string term)
		{
			string[] row = Rows.FirstOrDefault(r => r[0] == term);
			if (row == null)
				return null;
			int column = Array.IndexOf(Rows[0], CurrentLanguage);
			return column > 0 && column < row.Length && row[column] != string.Empty ? row[column] : row[1];
		}

		static string[] SplitCsv(string line)
		{
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
					field.Append(line[++i]);
				else if (c == '"')
					quoted = !quoted;
				else if (c == ',' && !quoted)
				{
					fields.Add(field.ToString());
					field.Clear();
				}
				else
					field.Append(c);
			}
			fields.Add(field.ToString());
			return fields.ToArray();
		}
	}

	public static class ScriptLocalization
	{
		public static string Get(string term)
		{
			return LocalizationManager.GetTranslation(term);
		}

		public static string Bonus { get { return Get("Bonus"); } }
		public static string BonusItemsStore { get { return Get("BonusItemsStore"); } }
		public static string Cancel { get { return Get("Cancel"); } }
		public static string Close { get { return Get("Close"); } }
		public static string DailyRewardsDaysInARow { get { return Get("DailyRewardsDaysInARow"); } }
		public static string Days { get { return Get("Days"); } }
		public static string FacebookConnectedSuccesfulInfo1 { get { return Get("FacebookConnectedSuccesfulInfo1"); } }
		public static string FacebookFailToConnectfulInfo1 { get { return Get("FacebookFailToConnectfulInfo1"); } }
		public static string FailedConnectedFacebook { get { return Get("FailedConnectedFacebook"); } }
		public static string FailedConnectedGooglePlay { get { return Get("FailedConnectedGooglePlay"); } }
		public static string FreeSpeedUpAvailableSpeedUpWindow { get { return Get("FreeSpeedUpAvailableSpeedUpWindow"); } }
		public static string GetItem { get { return Get("GetItem"); } }
		public static string GooglePlayFailToConnectfulInfo1 { get { return Get("GooglePlayFailToConnectfulInfo1"); } }
		public static string Level { get { return Get("Level"); } }
		public static string LordOfPlayerName { get { return Get("LordOfPlayerName"); } }
		public static string More { get { return Get("More"); } }
		public static string MoreButton { get { return Get("MoreButton"); } }
		public static string Ok { get { return Get("Ok"); } }
		public static string SelectAccountFacebookConfirm { get { return Get("SelectAccountFacebookConfirm"); } }
		public static string SelectAccountFacebookInfo1 { get { return Get("SelectAccountFacebookInfo1"); } }
		public static string SelectAccountFacebookInfo2 { get { return Get("SelectAccountFacebookInfo2"); } }
		public static string SelectAccountMobileConfirm { get { return Get("SelectAccountMobileConfirm"); } }
		public static string SelectAccountMobileInfo1 { get { return Get("SelectAccountMobileInfo1"); } }
		public static string SelectAccountMobileInfo2 { get { return Get("SelectAccountMobileInfo2"); } }
		public static string SpeedUp { get { return Get("SpeedUp"); } }
		public static string SuccesfulConnectedFacebook { get { return Get("SuccesfulConnectedFacebook"); } }
		public static string UseFREESpeedUpWindow { get { return Get("UseFREESpeedUpWindow"); } }
		public static string Wait { get { return Get("Wait"); } }
		public static string WatchAdDescription { get { return Get("WatchAdDescription"); } }
	}
}
