/*
 * Tags a floor block with a ColorType, which defaults to White.
 */
using UnityEngine;

public class Floor : MonoBehaviour
{
	public ColorType colorType = ColorType.White;

	public enum ColorType
	{
		Red, Green, Blue, White, Black
	};
}
