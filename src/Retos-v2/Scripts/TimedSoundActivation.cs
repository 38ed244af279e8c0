/*
 * Waits ActivationTime divided by speedup seconds, then plays Clip at a random volume between
 * VolumeMin and VolumeMax. A speedup of 2 halves the wait.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
public class TimedSoundActivation : MonoBehaviour {
	public AudioClip Clip = null;
	public float ActivationTime = 0;
	public float VolumeMin = 0;
	public float VolumeMax = 1;

	IEnumerator PlayRoutine(float speedup) {
		yield return new WaitForSeconds(ActivationTime / speedup);
		NGUITools.PlaySound(Clip, UnityEngine.Random.Range(VolumeMin,VolumeMax));
	}

	void Play(float speedup) {
		StartCoroutine(PlayRoutine(speedup));
	}

}
