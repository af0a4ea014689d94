/*
 * When to disable a tweened object, signed like the Direction values.
 */
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
