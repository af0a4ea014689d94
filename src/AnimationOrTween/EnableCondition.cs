/*
 * Two choices for a target before play: leave it, or enable it first.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
	}
}
