/*
 * Keeps the object holding this component alive across scene loads.
 */
using UnityEngine;

public class DontDestroyThis : MonoBehaviour 
{
	void Awake ()
	{
		DontDestroyOnLoad (this);
	}
}
