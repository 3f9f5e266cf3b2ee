// The word check for player and game names: a name containing an offensive word is refused.
using System.Text;

public static class Censor
{
	// Refused anywhere in the name, even inside a longer word.
	static readonly string[] anywhere = { "fuck", "shit", "cunt", "nigger", "nigga", "faggot", "whore", "bitch", "pussy", "asshole", "retard", "rapist" };
	// Refused as whole words only, since innocent words contain them.
	static readonly string[] words = { "ass", "fag", "dick", "cock", "slut", "tits", "twat", "wank", "rape", "porn", "nazi", "hitler" };

	/// <summary>False when the text contains an offensive word; an empty text is approved.</summary>
	public static bool ApproveText(string text)
	{
		if (string.IsNullOrEmpty(text))
			return true;
		// Lower-cased, look-alike digits read as letters, and every other character a word break.
		var sb = new StringBuilder(text.Length + 2).Append(' ');
		foreach (char ch in text.ToLowerInvariant())
		{
			int i = "013457@$".IndexOf(ch);
			char c = i >= 0 ? "oieastas"[i] : ch;
			sb.Append(c >= 'a' && c <= 'z' ? c : ' ');
		}
		string plain = sb.Append(' ').ToString();
		foreach (string w in anywhere)
			if (plain.Contains(w))
				return false;
		foreach (string w in words)
			if (plain.Contains(" " + w + " "))
				return false;
		return true;
	}
}
