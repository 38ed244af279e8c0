using UnityEngine;

/// <summary>
/// Menu auto tween.
/// </summary>
[ExecuteInEditMode]
public class MenuAutoTween : MonoBehaviour 
{

	/// <summary>
	/// ySize
	/// </summary>
	public float YInitial = -640;

	/// <summary>
	/// Duration of each element's tween.
	/// </summary>
	public float Duration = 0.2f;

	/// <summary>
	/// Interval between each element's tween.
	/// </summary>
	public float Interval = 0.2f;

	/// <summary>
	/// Delay before tweens start.
	/// </summary>
	public float Delay = 0.2f;

	/// <summary>
	/// The y base position.
	/// </summary>
	public float YBasePosition;

	/// <summary>
	/// Spacing between menu elements.
	/// </summary>
	public float YSpacing;

	/// <summary>
	/// The menu elements.
	/// </summary>
	public Transform[] MenuElements;

	/// <summary>
	/// This variable is just a way to call Reposition() from the editor. Use at will, but always revert to false afterwards, 
	/// because we don't want this variable to do anything when game is playing.
	/// </summary>
	public bool RepositionNow;

	/// <summary>
	/// If this is true, the animation will only play for the first time it's activated. Useful for when you have an 
	/// activable window that must revert to a previous state.
	/// </summary>
	public bool OneTime = false;

	/// <summary>
	/// Namespace in the SessionVariable static dictionary of the OneTime variable.
	/// </summary>
	public string OneTimeGroup;

	// Use this for initialization
	void Start () 
	{
		// ExecuteInEditMode also runs Start in the editor, so tweens are only added while playing.
		if (Application.isPlaying)
		{
			if (OneTime)
			{
				// Instances sharing the same OneTimeGroup share this key.
				var key = "MenuAutoTween:" + OneTimeGroup;
				
				// When the check returns true, elements go straight to their final positions and
				// no tween is added.
				if (SessionVariables.Instance.CheckOnceSet(key))
				{
					this.Reposition();
					return; 
				}
			}

			var time = Delay;

			for (int i = 0; i < MenuElements.Length; ++i)
			{
				var element = MenuElements[i];
				var originalPos = element.localPosition;
				// With a base of 100 and a spacing of -50, the final y values are 100, 50 and 0.
				originalPos.y = YBasePosition + i * YSpacing;

				TweenPosition anim = element.gameObject.AddComponent<TweenPosition>();
				// Starts off screen: -640 + a screen height of 960 gives y = 320.
				anim.from = new Vector3(originalPos.x, YInitial + Screen.height, originalPos.z);
				anim.to = originalPos;
				anim.duration = Duration;
				anim.delay = time;
				anim.method = UITweener.Method.EaseInOut;
				anim.steeperCurves = false;

				element.localPosition = anim.from;

				// Start delays grow per element: 0.2, 0.4, 0.6 with the defaults.
				time += Interval;
			}
		}
	}

	/// <summary>
	/// Resets elements to the position they will have at the end of animation. Useful for when you need to mix the animation with modifications
	/// of the elements between animation start and end.
	/// </summary>
	private void Reposition()
	{
		for (int i = 0; i < MenuElements.Length; ++i)
		{
			var element = MenuElements[i];
			var originalPos = element.localPosition;
			originalPos.y = YBasePosition + i * YSpacing;
			element.localPosition = originalPos;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (RepositionNow)
		{
			RepositionNow = false;
			Reposition();
		}
	}
}
