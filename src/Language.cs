/*
 * Serializable pair of a GameLanguage and its text.
 */
using System;

[Serializable]
public class Language {

	public GameLanguage language;
	public string text;
}
