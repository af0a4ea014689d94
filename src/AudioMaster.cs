/*
 * Applies the static music and sound mute flags to the music source, looked up from the "Music"
 * object when unassigned, and to every sound source, then disables itself.
 */
using UnityEngine;

public class AudioMaster : MonoBehaviour
{
	public static bool isMusicMute = false, isSoundMute;
	public AudioSource musicSource;
	public AudioSource[] soundSources;

	void Awake ()
	{
		if (!musicSource)
			musicSource = GameObject.Find ("Music").audio;

		UpdateMusic ();
		UpdateSound ();

		enabled = false;
	}

	public void UpdateMusic ()
	{
		musicSource.mute = isMusicMute;
	}

	public void UpdateSound ()
	{
		for (int i = 0; i < soundSources.Length; i++)
			soundSources [i].mute = isSoundMute;
	}
}
