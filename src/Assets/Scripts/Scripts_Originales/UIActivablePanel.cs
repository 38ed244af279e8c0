/*
 * Shows or hides its own object whenever an OnActivate message arrives.
 */
using UnityEngine;

public class UIActivablePanel : MonoBehaviour
{
	void OnActivate(bool state)
	{
		Debug.Log("OnActivate " + name + " " + state);
		NGUITools.SetActive(gameObject, state);
	}
}
