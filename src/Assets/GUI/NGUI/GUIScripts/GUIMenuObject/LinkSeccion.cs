/*
 * Navigates to a section, which is a scene, and an optional subsection, which is a StateManager
 * state. The subsection name first goes through a fixed replacement table. If the target scene is
 * already loaded, the subsection becomes the current state directly. Otherwise it is written to
 * PlayerPrefs under StateManager_InitialState before the scene is loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class LinkSeccion : MonoBehaviour
{
    public string seccion;
    public string subseccion;

    /// <summary>
    /// Maps subsection names to the names actually used, for example GUITiendaObjetos becomes
    /// GUILocker. Names not in the table pass through unchanged.
    /// </summary>
    private static Dictionary<string, string> ReplacementSubsections = new Dictionary<string, string>()
    {
        {"GUITiendaObjetos", "GUILocker"},
        {"GUITiendaPacks", "GUIPacksStore"}
    };

    public static string GetReplacedSubsection(string subsec)
    {
        if (string.IsNullOrEmpty(subsec))
            return subsec;

        if (ReplacementSubsections.ContainsKey(subsec))
            return ReplacementSubsections[subsec];
        
        return subsec;
    }
    
	public void OnLink()
	{
        OnLink(seccion, subseccion);
    }

    public static void OnLink(string sec, string subsec)
    {
        // Without a section nothing happens, even when a subsection is given.
        if (string.IsNullOrEmpty(sec))
            return;

        if (StateManager.loadedLevelName == sec)
        {
            subsec = GetReplacedSubsection(subsec);
            if (!string.IsNullOrEmpty(subsec))
                StateManager.Instance.currentState = subsec;
        }
        else
        {
            subsec = GetReplacedSubsection(subsec);
            // An empty subsection leaves any initial state stored earlier untouched.
            if (!string.IsNullOrEmpty(subsec))
                PlayerPrefs.SetString("StateManager_InitialState", subsec);

            StateManager.Instance.LoadLevel(sec);
        }
    }
}
