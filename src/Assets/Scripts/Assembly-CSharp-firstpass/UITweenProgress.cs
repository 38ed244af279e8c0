/*
 * Lights a row of objects up to a progress index by playing their tweens. SetProgress(n) marks
 * objects 0 to n as on and the rest as off. UpdateStates then plays each object's tweens forward
 * or backward, and objects that turn on also get a PlayRotate flash. Start calls SetProgress(-1),
 * so every object begins off.
 */
using System.Collections;
using UnityEngine;

public class UITweenProgress : MonoBehaviour
{
	public GameObject[] Objects;

	public bool AlwaysActivate = true;

	public bool ResetObjects;

	private bool[] _objectStates;

	private bool[] _newStates;

	private int _progress;

	public int Progress => _progress;

	private IEnumerator PlayRotate(GameObject obj)
	{
		// Plays the tweens forward, waits the returned duration, then plays them backward for the
		// same wait.
		float t = UtilidadesNGUI.PlayAllTweens(obj, true, false, 1);
		yield return new WaitForSeconds(t);
		t = UtilidadesNGUI.PlayAllTweens(obj, false, false, 1);
		yield return new WaitForSeconds(t);
	}

	private void UpdateStates()
	{
		for (int i = 0; i < Objects.Length; i++)
		{
			// With AlwaysActivate true, every object is replayed on each call; otherwise only
			// objects whose state changed are replayed.
			if (AlwaysActivate || _objectStates[i] != _newStates[i])
			{
				UtilidadesNGUI.PlayAllTweens(Objects[i], _newStates[i], ResetObjects);
				if (_newStates[i])
				{
					Debug.Log("Activating flash");
					StartCoroutine(PlayRotate(Objects[i]));
				}
				_objectStates[i] = _newStates[i];
			}
		}
	}

	private void Awake()
	{
		// The state arrays are sized from Objects here, so Objects must be assigned before Awake
		// runs.
		_newStates = new bool[Objects.Length];
		_objectStates = new bool[Objects.Length];
		_progress = 0;
	}

	public void SetProgress(int prog)
	{
		_progress = prog;
		for (int i = 0; i < Objects.Length; i++)
		{
			// Example: with four objects, SetProgress(1) gives on, on, off, off, and -1 turns them
			// all off.
			_newStates[i] = _progress >= i;
		}
		UpdateStates();
	}

	private void Start()
	{
		SetProgress(-1);
	}
}
