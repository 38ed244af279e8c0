/*
 * Forces fog on or off only while this camera renders, saving the global fog flag before rendering
 * and restoring it after.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class Niebla_On_Off : MonoBehaviour 
{
	public bool OnOff = false;
	private bool revertFogState;

	void OnPreRender()
	{
		revertFogState = RenderSettings.fog;
		RenderSettings.fog = OnOff;
	}
	
	void OnPostRender()
	{
		RenderSettings.fog = revertFogState;
	}
}
