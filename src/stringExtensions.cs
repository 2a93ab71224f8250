/*
 * Provides string helpers for logging and for cutting a string to a UTF-8 byte budget.
 */
using System.Text;
using UnityEngine;

public static class stringExtensions
{
	/// <summary>
	/// Debug.Logに出す
	/// </summary>
	public static void Log(this string s)
	{
		Debug.Log(s);
	}

	/// <summary>
	/// UTF-8でbyteCountバイトに収まる先頭部分。文字（サロゲートペアも）の途中では切らない
	/// </summary>
	public static string SafeSubstringInByte(this string s, int byteCount)
	{
		int bytes = 0, length = 0;
		foreach (Rune r in s.EnumerateRunes())
		{
			bytes += r.Utf8SequenceLength;
			if (bytes > byteCount) break;
			// Bytes are counted in UTF-8, but the cut is made in UTF-16 units: for "aあb" and 3
			// bytes, あ brings the count to 4, so "a" is returned.
			length += r.Utf16SequenceLength;
		}
		return s.Substring(0, length);
	}
}
