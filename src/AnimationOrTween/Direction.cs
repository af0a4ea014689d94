/*
 * Tween play directions; Reverse and Forward are signed opposites around Toggle.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
