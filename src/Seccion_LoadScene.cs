/*
 * Game state that cancels image requests, stores the current and target scene names in
 * PlayerPrefs, then loads the loading scene.
 */
using BelreVex;
using UnityEngine;

public class LoadScene : GameState
{
	public GUISkin Skin;

	public string Scene;

	public override void BeginState()
	{
		base.BeginState();
		ImageManager.Instance.CancelAllRequests();
		PlayerPrefs.SetString("LoadScene_Prev", StateManager.loadedLevelName);
		PlayerPrefs.SetString("LoadScene_Next", Scene);
		Application.LoadLevel("LoadScene");
	}
}
