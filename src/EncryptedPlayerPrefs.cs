using UnityEngine;

/// <summary>
/// PlayerPrefs with every value stored as Encrypter.Encrypt of its text and read back through
/// Encrypter.Decrypt; a missing key gives the default.
/// </summary>
public static class EncryptedPlayerPrefs {

	public static bool HasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static void SetString(string key, string value) {
		PlayerPrefs.SetString(key, Encrypter.Encrypt(value));
	}

	public static string GetString(string key, string defaultValue) {
		return HasKey(key) ? Encrypter.Decrypt(PlayerPrefs.GetString(key)) : defaultValue;
	}

	public static void SetInt(string key, int value) {
		SetString(key, value.ToString());
	}

	public static int GetInt(string key, int defaultValue) {
		return HasKey(key) ? int.Parse(GetString(key, null)) : defaultValue;
	}

	public static void SetFloat(string key, float value) {
		SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	public static float GetFloat(string key, float defaultValue = 0f) {
		return HasKey(key) ? float.Parse(GetString(key, null), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
	}
}
