/*
 * Enums for tween play direction and for enabling or disabling objects; reverse maps to -1,
 * forward to 1.
 */
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
