/*
 * When this object's collider is clicked, waits 0.4 seconds, then spawns effectToPlay at
 * effectPos, tilted effectAngle degrees about the X axis.
 */
using UnityEngine;
using System.Collections;

public class Button : MonoBehaviour {

	public Transform effectToPlay;
	public Vector3 effectPos;
	public float effectAngle;
	// Use this for initialization	
	void OnMouseDown () 
	{	
		StartCoroutine(PlayEffect());		
	}
	
	
	private IEnumerator PlayEffect()
	{
		 yield return new WaitForSeconds (0.4f);
		 Instantiate(effectToPlay, effectPos,Quaternion.Euler(effectAngle,0,0));
		
	}
}
