/*
 * Draws an immediate-mode debug panel for the Twitter manager singleton, showing its status and
 * actions that depend on that status. After a failed authentication it offers a restart. When the
 * manager is ready, it offers a text field, a button that tweets the text and logs the result
 * through TwitterCallback, and a button that encodes Image to PNG and logs the byte count. A last
 * restart button wipes all PlayerPrefs first.
 */
using UnityEngine;

public class TestTwitter : MonoBehaviour
{
	public Texture2D Image;

	private string _text = string.Empty;

	byte[] _bytes = null;

	void Start()
	{
	}

	void OnGUI()
	{
		GUILayout.BeginVertical ();

		GUILayout.Label ("Twitter Status " + MonoSingleton<PRINOTRATwitterManager>.Instance.Status);

		PRINOTRATwitterManager twitter = MonoSingleton<PRINOTRATwitterManager>.Instance;

		switch (twitter.Status) {

		case PRINOTRATwitterManager.AuthStatus.AUTHENTICATING:
		{
			GUILayout.BeginHorizontal ();
			GUILayout.EndHorizontal();
			break;
		}
		case PRINOTRATwitterManager.AuthStatus.FAILED:
		{
			if(GUILayout.Button("RESTART"))
			{
				twitter.Reset();
			}
			break;
		}

		case PRINOTRATwitterManager.AuthStatus.READY:
		{
			GUILayout.BeginHorizontal();
			// The field accepts at most 140 characters.
			_text = GUILayout.TextField(_text,140);
			if(GUILayout.Button("SEND"))
			{
				twitter.Tweet(_text,TwitterCallback);
			}
			if(GUILayout.Button("SEND_IMAGE"))
			{

				_bytes = Image.EncodeToPNG();
				Debug.Log("Will send " + _bytes.Length + " bytes");
			}
			if(GUILayout.Button("RESTART"))
			{
				// Deletes every saved PlayerPrefs key, not only Twitter's, before resetting.
				PlayerPrefs.DeleteAll();
				twitter.Reset();
			}
			GUILayout.EndHorizontal();
			break;
		}
		}
		GUILayout.EndVertical ();
	}

	void TwitterCallback(bool success)
	{
		Debug.Log ("TwitterCallback " + success);
	}
}
