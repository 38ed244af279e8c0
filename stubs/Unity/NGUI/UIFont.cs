// Replaces NGUI 2.x (UIFont): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>A bitmap font; measures text with an average glyph width of half the line height.</summary>
public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	/// <summary>Printed size of the text in line-height units (width, lines).</summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		return PrintedSize(text, encoding);
	}

	internal static Vector2 PrintedSize(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		int lines = 1;
		int longest = 0;
		int current = 0;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c == '\n')
			{
				++lines;
				current = 0;
				continue;
			}
			// Color codes ([rrggbb] and [-]) are not printed when encoding is on.
			if (encoding && c == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']') { i += 2; continue; }
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text, i + 1, 6)) { i += 7; continue; }
			}
			++current;
			if (current > longest) longest = current;
		}
		return new Vector2(longest * 0.5f, lines);
	}

	static bool IsHex(string s, int start, int count)
	{
		for (int i = start; i < start + count; ++i)
		{
			if (!System.Uri.IsHexDigit(s[i])) return false;
		}
		return true;
	}
}
