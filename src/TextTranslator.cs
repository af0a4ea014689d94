/*
 * On Awake, sets this object's UILabel text to the entry matching language. It does nothing
 * without a UILabel.
 */
using UnityEngine;

public class TextTranslator : MonoBehaviour {

	public Language[] languages;
	public GameLanguage language = GameLanguage.French;

	void Awake () {
		Translate();
	}

	void Translate () {
		UILabel myLabel = GetComponent<UILabel>();
		if (!myLabel)
			return;

		// If several entries match, the last wins.
		for (int i = 0; i < languages.Length; i++) {
			Language lang = languages[i];
			if (lang.language == language) {
				myLabel.text = lang.text;
			}
		}
	}
}
