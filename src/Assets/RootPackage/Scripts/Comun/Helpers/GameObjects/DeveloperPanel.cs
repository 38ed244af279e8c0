/*
 * Draws an immediate-mode developer panel that shows and edits build settings on the BALF_Settings
 * singleton, then lets the tester start the game. Start copies the version numbers and the
 * franchise string into fields once. On every OnGUI pass the section methods draw their rows from
 * top to bottom, and MostrarVersion writes the edited fields straight back into the settings. The
 * environment buttons and the URL area write to the same singleton, and the play button loads the
 * scene named "Preloader".
 */
using UnityEngine;
using Prime31;

public class DeveloperPanel: MonoBehaviour {

	/// <summary>
	/// IMGUI text fields keep no state of their own, so each pass redraws from these copies and
	/// stores what the user typed back into them.
	/// </summary>
	int _major;
	int _minor;
	int _patch;
	int _build;
	string _franquicia;
	
	// Use this for initialization
	public void Start () {
		_major=BALF_Settings.Instance.VersionMajor;
		_minor=BALF_Settings.Instance.VersionMinor;
		_patch=BALF_Settings.Instance.VersionPatchLevel;
		_build=BALF_Settings.Instance.BuildNumber;
		_franquicia = BALF_Settings.Instance.Franquicia;
	}
	
	public delegate void CBack();
	/// <summary>
	/// Centres whatever cback draws by placing flexible space on both sides inside a horizontal
	/// group; cback must leave its own layout groups balanced.
	/// </summary>
	public void MostrarHoriz(CBack cback){
		
		GUILayout.BeginHorizontal();
		
		GUILayout.FlexibleSpace();
		cback();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	public void MostrarVert(CBack cback){
		
		GUILayout.BeginVertical();
		
		GUILayout.FlexibleSpace();
		cback();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
	}
	
	void MostrarVersion(){		
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("BALF "+BALF_Settings.Instance.GetVersionString(false));		
		GUILayout.Space(20f);
		GUILayout.Label("Franquicia ");
		_franquicia	= GUILayout.TextField(_franquicia);

		GUILayout.FlexibleSpace();
		GUILayout.Label("VMajor ");
		// TryParse sets the field to 0 when the text is not a whole number, so clearing the box or
		// typing "1a" makes the major version 0 on that pass.
		int.TryParse(GUILayout.TextField(_major.ToString()), out _major);
		
		GUILayout.FlexibleSpace();
		GUILayout.Label("VMinor ");
		int.TryParse(GUILayout.TextField(_minor.ToString()), out _minor);
		
		GUILayout.FlexibleSpace();
		GUILayout.Label("VPatch ");
		int.TryParse(GUILayout.TextField(_patch.ToString()), out _patch);
		
		GUILayout.FlexibleSpace();
		GUILayout.Label("VBuild ");
		int.TryParse(GUILayout.TextField(_build.ToString()), out _build);
		
		GUILayout.FlexibleSpace();
		
		// This runs on every GUI event, not only when a value changes, so the settings always
		// match the fields.
		BALF_Settings settings = BALF_Settings.Instance;
		
		settings.VersionMajor=_major;
		settings.VersionMinor=_minor;
		settings.VersionPatchLevel=_patch;
		settings.BuildNumber=_build;
		settings.Franquicia=_franquicia;
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		
	}

	void MostrarEntorno(){
		GUILayout.BeginHorizontal();
		
		GUILayout.FlexibleSpace();
		GUILayout.Label("Entorno :" + BALF_Settings.Instance.NetEnviron.ToUpper());
		// Clicking a button stores its lowercase name; only the label and the button text show it
		// upper-cased.
		string[] entornos = new string[] {"dev","qa","pre-prod","release"};
		GUILayout.Space(20f);
		foreach (string s in entornos){
			
			GUILayout.FlexibleSpace();
			if (GUILayout.Button(s.ToUpper()))
				BALF_Settings.Instance.NetEnviron = s;
			
		}	
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
	}
	
	void MostrarJugar(){
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button ("JUGAR!"))			
			Application.LoadLevel("Preloader");
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
	}
	void MostrarDevice(){
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("DEVICE ID:    ");		
		GUILayout.FlexibleSpace();
		// The returned text is discarded, so the box shows the identifier for copying but edits do
		// not stick.
		GUILayout.TextField(UnityEngine.SystemInfo.deviceUniqueIdentifier);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

	}
	void MostrarURL(){
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("URL:  ");
		// This assignment runs on every pass, so any typing changes the URL immediately.
		BALF_Settings.Instance.MasterURL=GUILayout.TextArea(BALF_Settings.Instance.MasterURL);		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
	}
	
	/// <summary>
	/// Each Begin call here and in the section methods has a matching End; an unbalanced group
	/// makes Unity report layout errors.
	/// </summary>
	public void OnGUI() {			
		
		
		
		GUILayout.BeginHorizontal();		
		GUILayout.Space(20f);
		
		GUILayout.BeginVertical();
		
		GUILayout.Space(20f);
		
		MostrarVersion ();		
				
		GUILayout.FlexibleSpace();				
		MostrarEntorno ();		
		GUILayout.FlexibleSpace();
		MostrarDevice();
		GUILayout.FlexibleSpace();
		MostrarURL();
		GUILayout.FlexibleSpace();
		MostrarJugar();
		GUILayout.FlexibleSpace();
		
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();		
		GUILayout.EndHorizontal();
		
		
	}
}
