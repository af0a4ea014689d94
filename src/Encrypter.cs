/*
 * Scrambles short strings reversibly by character substitution. Encrypt adds two random characters
 * from the characters pool to each end, then replaces each digit, letter and period with a fixed
 * counterpart; Decrypt drops the two characters at each end and applies the reverse table. Both
 * walk the string once, swapping one character for one, so lengths and positions stay aligned.
 * Characters with no case pass through unchanged.
 */
using UnityEngine;

public static class Encrypter
{
	/// <summary>
	/// Pool for the padding characters; Decrypt strips padding only by position, so its content
	/// never matters there.
	/// </summary>
	static char[] characters = new char[]{'+', '-', '*', '/', '$', 'o', ':', '<', '>', '=', '@', '&', '(', ')', '{', '}', 'c', 'o', ' ', '#', '|', '!', ']', '[', 'w', 'm', ',', ';', '"', '_', '~', 'n', 'e', '^', 'k', '%', '?', '.'};

	public static string Encrypt (string code)
	{
		// The output is always four characters longer than the input: for "12" it is two random
		// characters, "12", then two more, before substitution.
		code = code.Insert (0, GenerateRandomCharacter ());
		code = code.Insert (0, GenerateRandomCharacter ());
		code = code.Insert (code.Length, GenerateRandomCharacter ());
		code = code.Insert (code.Length, GenerateRandomCharacter ());
		
		// The loop replaces code[i] and moves on, so each character is substituted exactly once:
		// '1' becomes 'o' and is not then turned into 'W' by the 'o' case. The padding added above
		// also goes through this loop, so a padding 'o' comes out as 'W'.
		for (int i = 0; i < code.Length; i++)
		{
			switch (code [i])
			{
				// Digits map to symbols, with '0' becoming a space.
				case '0':
					code = code.Remove (i, 1).Insert (i, " ");
					break;
					
				case '1':
					code = code.Remove (i, 1).Insert (i, "o");
					break;
					
				case '2':
					code = code.Remove (i, 1).Insert (i, ":");
					break;
					
				case '3':
					code = code.Remove (i, 1).Insert (i, "<");
					break;
					
				case '4':
					code = code.Remove (i, 1).Insert (i, ">");
					break;
					
				case '5':
					code = code.Remove (i, 1).Insert (i, "=");
					break;
					
				case '6':
					code = code.Remove (i, 1).Insert (i, "*");
					break;
					
				case '7':
					code = code.Remove (i, 1).Insert (i, "/");
					break;
					
				case '8':
					code = code.Remove (i, 1).Insert (i, "+");
					break;
					
				case '9':
					code = code.Remove (i, 1).Insert (i, "-");
					break;
					
				// Uppercase letters map to symbols or lowercase letters.
				case 'A':
					code = code.Remove (i, 1).Insert (i, "@");
					break;
					
				case 'B':
					code = code.Remove (i, 1).Insert (i, "&");
					break;
					
				case 'C':
					code = code.Remove (i, 1).Insert (i, "(");
					break;
					
				case 'D':
					code = code.Remove (i, 1).Insert (i, ")");
					break;
					
				case 'E':
					code = code.Remove (i, 1).Insert (i, "{");
					break;
					
				case 'F':
					code = code.Remove (i, 1).Insert (i, "}");
					break;
					
				case 'G':
					code = code.Remove (i, 1).Insert (i, ".");
					break;
					
				case 'H':
					code = code.Remove (i, 1).Insert (i, "#");
					break;
					
				case 'I':
					code = code.Remove (i, 1).Insert (i, "|");
					break;
					
				case 'J':
					code = code.Remove (i, 1).Insert (i, "!");
					break;
					
				case 'K':
					code = code.Remove (i, 1).Insert (i, "]");
					break;
					
				case 'L':
					code = code.Remove (i, 1).Insert (i, "[");
					break;
					
				case 'M':
					code = code.Remove (i, 1).Insert (i, "w");
					break;
					
				case 'N':
					code = code.Remove (i, 1).Insert (i, "m");
					break;
					
				case 'O':
					code = code.Remove (i, 1).Insert (i, ",");
					break;
					
				case 'P':
					code = code.Remove (i, 1).Insert (i, ";");
					break;
					
				case 'Q':
					code = code.Remove (i, 1).Insert (i, "z");
					break;
					
				case 'R':
					code = code.Remove (i, 1).Insert (i, "_");
					break;
					
				case 'S':
					code = code.Remove (i, 1).Insert (i, "$");
					break;
					
				case 'T':
					code = code.Remove (i, 1).Insert (i, "~");
					break;
					
				case 'U':
					code = code.Remove (i, 1).Insert (i, "n");
					break;
					
				case 'V':
					code = code.Remove (i, 1).Insert (i, "^");
					break;
					
				case 'W':
					code = code.Remove (i, 1).Insert (i, "e");
					break;
					
				case 'X':
					code = code.Remove (i, 1).Insert (i, "%");
					break;
					
				case 'Y':
					code = code.Remove (i, 1).Insert (i, "?");
					break;
					
				case 'Z':
					code = code.Remove (i, 1).Insert (i, "k");
					break;
					
				// Lowercase letters map to uppercase ones, so "ab" becomes "BO".
				case 'a':
					code = code.Remove (i, 1).Insert (i, "B");
					break;
					
				case 'b':
					code = code.Remove (i, 1).Insert (i, "O");
					break;
					
				case 'c':
					code = code.Remove (i, 1).Insert (i, "L");
					break;
					
				case 'd':
					code = code.Remove (i, 1).Insert (i, "P");
					break;
					
				case 'e':
					code = code.Remove (i, 1).Insert (i, "A");
					break;
					
				case 'f':
					code = code.Remove (i, 1).Insert (i, "G");
					break;
					
				case 'g':
					code = code.Remove (i, 1).Insert (i, "N");
					break;
					
				case 'h':
					code = code.Remove (i, 1).Insert (i, "S");
					break;
					
				case 'i':
					code = code.Remove (i, 1).Insert (i, "R");
					break;
					
				case 'j':
					code = code.Remove (i, 1).Insert (i, "T");
					break;
					
				case 'k':
					code = code.Remove (i, 1).Insert (i, "F");
					break;
					
				case 'l':
					code = code.Remove (i, 1).Insert (i, "Q");
					break;
					
				case 'm':
					code = code.Remove (i, 1).Insert (i, "X");
					break;
					
				case 'n':
					code = code.Remove (i, 1).Insert (i, "C");
					break;
					
				case 'o':
					code = code.Remove (i, 1).Insert (i, "W");
					break;
					
				case 'p':
					code = code.Remove (i, 1).Insert (i, "E");
					break;
					
				case 'q':
					code = code.Remove (i, 1).Insert (i, "J");
					break;
					
				case 'r':
					code = code.Remove (i, 1).Insert (i, "Z");
					break;
					
				case 's':
					code = code.Remove (i, 1).Insert (i, "V");
					break;
					
				case 't':
					code = code.Remove (i, 1).Insert (i, "D");
					break;
					
				case 'u':
					code = code.Remove (i, 1).Insert (i, "M");
					break;
					
				case 'v':
					code = code.Remove (i, 1).Insert (i, "Y");
					break;
					
				case 'w':
					code = code.Remove (i, 1).Insert (i, "U");
					break;
					
				case 'x':
					code = code.Remove (i, 1).Insert (i, "H");
					break;
					
				case 'y':
					code = code.Remove (i, 1).Insert (i, "K");
					break;
					
				case 'z':
					code = code.Remove (i, 1).Insert (i, "I");
					break;

				// A period becomes 'q', so "1.5" comes out as "oq=" between the padding.
				case '.':
					code = code.Remove (i, 1).Insert (i, "q");
					break;
			}
		}
		
		// Any character without a case, such as '!', is left as it is.
		return code;
	}
	
	/// <summary>
	/// Reverses Encrypt for strings it produced: strip the padding, then map each character back.
	/// </summary>
	public static string Decrypt (string code)
	{
		// A string shorter than four characters makes a Remove call throw
		// ArgumentOutOfRangeException, and null throws NullReferenceException; both are swallowed,
		// so every string under four characters comes back as "" and null comes back as null.
		try
		{
			// Removes the two leading and two trailing padding characters by position before
			// mapping, so their substituted form has no effect.
			code = code.Remove (0, 1);
			code = code.Remove (0, 1);
			code = code.Remove (code.Length - 1, 1);
			code = code.Remove (code.Length - 1, 1);
			
			// Same one-pass rule as Encrypt: a space restored to '0' is not looked at again.
			for (int i = 0; i < code.Length; i++)
			{
				switch (code[i])
				{
					case ' ':
						code = code.Remove (i, 1).Insert (i, "0");
						break;
						
					case 'o':
						code = code.Remove (i, 1).Insert (i, "1");
						break;
						
					case ':':
						code = code.Remove (i, 1).Insert (i, "2");
						break;
						
					case '<':
						code = code.Remove (i, 1).Insert (i, "3");
						break;
						
					case '>':
						code = code.Remove (i, 1).Insert (i, "4");
						break;
						
					case '=':
						code = code.Remove (i, 1).Insert (i, "5");
						break;
						
					case '*':
						code = code.Remove (i, 1).Insert (i, "6");
						break;
						
					case '/':
						code = code.Remove (i, 1).Insert (i, "7");
						break;
						
					case '+':
						code = code.Remove (i, 1).Insert (i, "8");
						break;
						
					case '-':
						code = code.Remove (i, 1).Insert (i, "9");
						break;
						
					case '@':
						code = code.Remove (i, 1).Insert (i, "A");
						break;
						
					case '&':
						code = code.Remove (i, 1).Insert (i, "B");
						break;
						
					case '(':
						code = code.Remove (i, 1).Insert (i, "C");
						break;
						
					case ')':
						code = code.Remove (i, 1).Insert (i, "D");
						break;
						
					case '{':
						code = code.Remove (i, 1).Insert (i, "E");
						break;
						
					case '}':
						code = code.Remove (i, 1).Insert (i, "F");
						break;
						
					// A period maps to 'G' here, mirroring Encrypt's 'G' case; a period in the
					// result comes only from 'q' below.
					case '.':
						code = code.Remove (i, 1).Insert (i, "G");
						break;
						
					case '#':
						code = code.Remove (i, 1).Insert (i, "H");
						break;
						
					case '|':
						code = code.Remove (i, 1).Insert (i, "I");
						break;
						
					case '!':
						code = code.Remove (i, 1).Insert (i, "J");
						break;
						
					case ']':
						code = code.Remove (i, 1).Insert (i, "K");
						break;
						
					case '[':
						code = code.Remove (i, 1).Insert (i, "L");
						break;
						
					case 'w':
						code = code.Remove (i, 1).Insert (i, "M");
						break;
						
					case 'm':
						code = code.Remove (i, 1).Insert (i, "N");
						break;
						
					case ',':
						code = code.Remove (i, 1).Insert (i, "O");
						break;
						
					case ';':
						code = code.Remove (i, 1).Insert (i, "P");
						break;
						
					// 'z' decodes to 'Q' because Encrypt turns 'Q' into 'z'; Encrypt's own output
					// for 'z' is 'I', handled below.
					case 'z':
						code = code.Remove (i, 1).Insert (i, "Q");
						break;
						
					case '_':
						code = code.Remove (i, 1).Insert (i, "R");
						break;
						
					case '$':
						code = code.Remove (i, 1).Insert (i, "S");
						break;
						
					case '~':
						code = code.Remove (i, 1).Insert (i, "T");
						break;
						
					case 'n':
						code = code.Remove (i, 1).Insert (i, "U");
						break;
						
					case '^':
						code = code.Remove (i, 1).Insert (i, "V");
						break;
						
					case 'e':
						code = code.Remove (i, 1).Insert (i, "W");
						break;
						
					case '%':
						code = code.Remove (i, 1).Insert (i, "X");
						break;
						
					case '?':
						code = code.Remove (i, 1).Insert (i, "Y");
						break;
						
					case 'k':
						code = code.Remove (i, 1).Insert (i, "Z");
						break;
						
					// Uppercase letters here are Encrypt's output for lowercase ones, so "BO"
					// decodes to "ab".
					case 'B':
						code = code.Remove (i, 1).Insert (i, "a");
						break;
						
					case 'O':
						code = code.Remove (i, 1).Insert (i, "b");
						break;
						
					case 'L':
						code = code.Remove (i, 1).Insert (i, "c");
						break;
						
					case 'P':
						code = code.Remove (i, 1).Insert (i, "d");
						break;
						
					case 'A':
						code = code.Remove (i, 1).Insert (i, "e");
						break;
						
					case 'G':
						code = code.Remove (i, 1).Insert (i, "f");
						break;
						
					case 'N':
						code = code.Remove (i, 1).Insert (i, "g");
						break;
						
					case 'S':
						code = code.Remove (i, 1).Insert (i, "h");
						break;
						
					case 'R':
						code = code.Remove (i, 1).Insert (i, "i");
						break;
						
					case 'T':
						code = code.Remove (i, 1).Insert (i, "j");
						break;
						
					case 'F':
						code = code.Remove (i, 1).Insert (i, "k");
						break;
						
					case 'Q':
						code = code.Remove (i, 1).Insert (i, "l");
						break;
						
					case 'X':
						code = code.Remove (i, 1).Insert (i, "m");
						break;
						
					case 'C':
						code = code.Remove (i, 1).Insert (i, "n");
						break;
						
					case 'W':
						code = code.Remove (i, 1).Insert (i, "o");
						break;
						
					case 'E':
						code = code.Remove (i, 1).Insert (i, "p");
						break;
						
					case 'J':
						code = code.Remove (i, 1).Insert (i, "q");
						break;
						
					case 'Z':
						code = code.Remove (i, 1).Insert (i, "r");
						break;
						
					case 'V':
						code = code.Remove (i, 1).Insert (i, "s");
						break;
						
					case 'D':
						code = code.Remove (i, 1).Insert (i, "t");
						break;
						
					case 'M':
						code = code.Remove (i, 1).Insert (i, "u");
						break;
						
					case 'Y':
						code = code.Remove (i, 1).Insert (i, "v");
						break;
						
					case 'U':
						code = code.Remove (i, 1).Insert (i, "w");
						break;
						
					case 'H':
						code = code.Remove (i, 1).Insert (i, "x");
						break;
						
					case 'K':
						code = code.Remove (i, 1).Insert (i, "y");
						break;
						
					case 'I':
						code = code.Remove (i, 1).Insert (i, "z");
						break;

					// 'q' restores the period, so "oq=" decodes to "1.5".
					case 'q':
						code = code.Remove (i, 1).Insert (i, ".");
						break;
				}
			}
		}
		catch
		{
		}
					
		// On a caught exception this is the string as trimmed so far, with no mapping applied.
		return code;
	}

	/// <summary>
	/// Returns one character chosen from the pool as a one-character string.
	/// </summary>
	static string GenerateRandomCharacter ()
	{
		char character = ' ';
		// The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
		// characters.Length - 1.
		int random = Random.Range (0, characters.Length);
		character = characters [random];
		return character.ToString ();
	}
}
