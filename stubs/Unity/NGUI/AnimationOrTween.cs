// Replaces NGUI 2.x (AnimationOrTween): small working replacement, only what the game's code uses.
namespace AnimationOrTween
{
	/// <summary>Direction a tween or animation plays in (as NGUI 2.x).</summary>
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
