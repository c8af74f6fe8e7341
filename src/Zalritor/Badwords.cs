using System.Text.RegularExpressions;

namespace Zalritor {
	public class Badwords {
		static readonly string[] words = { "fuck", "shit", "bitch", "cunt", "asshole", "dick" };

		/// <summary>Drops every listed word, in any case, from the nickname.</summary>
		public static string CleanNickname (string nickname) {
			foreach (string w in words) nickname = Regex.Replace(nickname, w, string.Empty, RegexOptions.IgnoreCase);
			return nickname;
		}//CleanNickname
	}//Badwords
}//Zalritor
