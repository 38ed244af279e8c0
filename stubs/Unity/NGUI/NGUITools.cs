// Replaces NGUI 2.x (NGUITools): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Helper functions of the UI: children, activation, layers, sound.</summary>
public static class NGUITools
{
	static float mGlobalVolume = 1f;
	static bool mLoaded = false;

	/// <summary>Global volume of the UI sounds, kept in PlayerPrefs ("Sound") as NGUI does.</summary>
	public static float soundVolume
	{
		get
		{
			if (!mLoaded)
			{
				mLoaded = true;
				mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f);
			}
			return mGlobalVolume;
		}
		set
		{
			if (mGlobalVolume != value || !mLoaded)
			{
				mLoaded = true;
				mGlobalVolume = value;
				PlayerPrefs.SetFloat("Sound", value);
			}
		}
	}

	/// <summary>Plays a UI sound. Audio is not played here: nothing to hear, no source returned.</summary>
	public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }

	public static AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }

	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		return null;
	}

	/// <summary>Creates a new empty child of 'parent' (local transform reset, parent's layer).</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>Instantiates the prefab as a child of 'parent' (local transform reset, parent's layer).</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null) Attach(parent, go);
		return go;
	}

	/// <summary>Creates a new child of 'parent' carrying a new component of that type.</summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = GetName<T>();
		return go.AddComponent<T>();
	}

	/// <summary>Adds a new widget child drawn above every other widget under 'go'.</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T widget = AddChild<T>(go);
		widget.depth = depth;
		widget.transform.localScale = new Vector3(100f, 100f, 1f);
		widget.gameObject.layer = go.layer;
		return widget;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	static string GetName<T>() where T : Component
	{
		string s = typeof(T).Name;
		if (s.StartsWith("UI")) s = s.Substring(2);
		return s;
	}

	static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	/// <summary>Destroys the object, taking a game object out of its parent at once (as NGUI does).</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>
	/// Activates or deactivates the object. As NGUI 2.x: activating an object whose children are all
	/// inactive activates those children too (all the way down).
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);

		int count = t.childCount;
		for (int i = 0; i < count; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf) return;
		}
		for (int i = 0; i < count; ++i) Activate(t.GetChild(i));
	}

	/// <summary>Puts the object and all its children on that layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// <summary>Finds the component on the object or on the nearest of its parents (null if none has it).</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T[] found = t.gameObject.GetComponents<T>();
			if (found != null && found.Length > 0) return found[0];
		}
		return null;
	}

	/// <summary>The active camera that draws that layer: the first enabled camera sitting on that layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		Camera[] cameras = Object.FindObjectsOfType<Camera>();
		for (int i = 0; i < cameras.Length; ++i)
		{
			Camera cam = cameras[i];
			if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.layer == layer)
				return cam;
		}
		return null;
	}
}
