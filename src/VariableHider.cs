/*
 * Reversible transforms for stored values: strings gain a three-character marker at both ends,
 * while floats and ints are offset by 4 and then scaled.
 */
using UnityEngine;

// This class hides variables so that people can't cheat easily
public static class VariableHider {

	public static string SetVariable(string value)
	{
		return "SVL" + value + "SVL";
	}
	
	public static string GetVariable(string value)
	{
		if (value.Length < 6) {
			return value;
		}
		return value.Substring(3, value.Length - 6);
	}

	public static float SetVariable(float value)
	{
		return ((value + 4f) * 15.5f); 
	}

	public static float GetVariable(float value)
	{
		return ((value / 15.5f) - 4); 
	}


	/// <summary>
	/// For example, 1 becomes (1 + 4) * 15 = 75, and 75 / 15 - 4 gives 1 back.
	/// </summary>
	public static int SetVariable(int value)
	{
		return (value + 4) * 15; 
	}

	public static int GetVariable(int value)
	{
		return (value / 15) - 4; 
	}
}
