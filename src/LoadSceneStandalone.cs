/*
 * Loading-screen behaviour. On Start it reads and deletes the scene name stored under
 * LoadScene_Next, then runs a coroutine. The coroutine clears the image cache, unloads unused
 * assets and clears the shader cache before loading the scene asynchronously at high background
 * priority.
 */
using System.Collections;
using BelreVex;
using UnityEngine;

public class LoadSceneStandalone : MonoBehaviour
{
	public GameObject LoaderRoot;
	
	public UIPanel Panel;

	public string Scene = string.Empty;

	public float FadeoutDuration = 0.2f;

	private IEnumerator LoadLevel()
	{
		ImageManager.Instance.ClearCache(false);
		AsyncOperation op = Resources.UnloadUnusedAssets();
		while (!op.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		Handheld.ClearShaderCache();
		Application.backgroundLoadingPriority = ThreadPriority.High;
		op = Application.LoadLevelAsync(Scene);
		while (!op.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	private void Start()
	{
		Scene = PlayerPrefs.GetString("LoadScene_Next", string.Empty);
		// Deleting the key means that a later start with no new request logs an error instead of
		// loading the same scene again.
		PlayerPrefs.DeleteKey("LoadScene_Next");
		if (string.IsNullOrEmpty(Scene))
		{
			PRINOTRADebug.LogError("LoadSceneStandalone: No scene defined !");
		}
		else
		{
			StartCoroutine("LoadLevel");
		}
	}
}
