/*
 * Every Interval seconds, enables and plays all tweeners in TweenGroup on this object and its
 * children, resetting them first if Reset is set. With PingPong, it waits for the longest of them
 * plus PingPongInterval and then plays the same group in the opposite direction.
 */
using UnityEngine;
using System.Collections;

public class UITweenPeriodActivator : MonoBehaviour {
	public int TweenGroup = 1;
	public float Interval = 1f;
	public bool PingPong;
	public float PingPongInterval;
	public bool Forward = true;
	public bool Reset;

	private float _secondsLeft;

	private void Start(){
		_secondsLeft = Interval;
	}

	private IEnumerator ActivateTweens(){
		UITweener longest = null;
		foreach(UITweener active in GetComponentsInChildren<UITweener>()) 
		{
			if(active.tweenGroup == TweenGroup)
			{
				active.enabled = true;
				if(Reset) {
					active.Reset();
				}
				active.Play(Forward);

				if (longest == null){
					longest = active;
				} else {
					// Length is measured as delay plus duration; for example, 0.2+0.5 outranks
					// 0+0.6.
					if (longest.delay+longest.duration < active.delay + active.duration){
						longest = active;
					}
				}
			}
		}

		if (PingPong){
			yield return new WaitForSeconds(longest.delay+longest.duration+PingPongInterval);
			foreach(UITweener active in GetComponentsInChildren<UITweener>()) 
			{
				if(active.tweenGroup == TweenGroup)
				{
					active.Play(!Forward);
				}
			}
		}
	}

	private void Update(){
		_secondsLeft-=Time.deltaTime;
		if (_secondsLeft<=0){
			// The timer restarts before the coroutine begins, so runs start Interval apart. A
			// ping-pong wait longer than Interval therefore overlaps the next run.
			_secondsLeft = Interval;
			StartCoroutine("ActivateTweens");
		}
	}
}
