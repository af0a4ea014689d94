/// <summary>
/// Supported game languages, with English as the default zero value.
/// </summary>
public enum GameLanguage {

	English,
	French,
	Spanish,
	Italian,
	German,
	Japanaise,
	ChineseTraditional,
	ChineseSimplified,
	Korean
}
