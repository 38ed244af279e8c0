/*
 * Waits ActivationTime divided by speedup seconds, then adds a Prefab instance under Parent. For
 * example, ActivationTime 2 with speedup 4 waits 0.5 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class TimedPrefabInstance : MonoBehaviour {
	public float ActivationTime;
	public GameObject Prefab;
	public GameObject Parent;


	
	IEnumerator PlayRoutine(float speedup) {
		yield return new WaitForSeconds(ActivationTime / speedup);
		NGUITools.AddChild(Parent, Prefab);
	}
	
	void Play(float speedup) {
		StartCoroutine(PlayRoutine(speedup));
	}
}
