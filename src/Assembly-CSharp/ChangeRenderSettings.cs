/*
 * While this component is enabled, it replaces the scene-wide fog, ambient light and skybox in
 * RenderSettings with the values set on it. OnEnable first copies the current settings into
 * private fields and then overwrites them. OnDisable writes that copy back. With several such
 * components, disabling them in the reverse order of enabling returns the scene to its starting
 * settings.
 */
using UnityEngine;

public class ChangeRenderSettings : MonoBehaviour
{
	public bool Fog;
	public FogMode FogMode;
	public Color FogColor;
	public float FogDensity;
	public float LinearFogStart;
	public float LinearFogEnd;
	public Color AmbientLight;
	public Material SkyboxMaterial;

	// Save then change original render settings stored in the scene lighting are.
	private bool _fog;
	/// <summary>
	/// These fields hold only the latest snapshot, so each OnEnable replaces what the previous
	/// enable saved.
	/// </summary>
	private Color _fogColor;
	private FogMode _fogMode;
	private float _fogDensity;
	private float _linFogStart;
	private float _linFogEnd;
	private Color _ambientLight;
	private Material _skyboxMaterial;

	void OnEnable()
	{
		// save
		_fog = RenderSettings.fog;
		_fogMode = RenderSettings.fogMode;
		_fogColor = RenderSettings.fogColor;
		_fogDensity = RenderSettings.fogDensity;
		_linFogStart = RenderSettings.fogStartDistance;
		_linFogEnd = RenderSettings.fogEndDistance;
		_ambientLight = RenderSettings.ambientLight;
		_skyboxMaterial = RenderSettings.skybox;

		// change
		RenderSettings.fog = Fog;
		RenderSettings.fogMode = FogMode;
		RenderSettings.fogColor = FogColor;
		// Fog density matters in the exponential fog modes, and the start and end distances matter
		// in linear mode, so only the fields for the chosen FogMode change the result.
		RenderSettings.fogDensity = FogDensity;
		RenderSettings.fogStartDistance = LinearFogStart;
		RenderSettings.fogEndDistance = LinearFogEnd;
		RenderSettings.ambientLight = AmbientLight;
		RenderSettings.skybox = SkyboxMaterial;
	}
	void OnDisable()
	{
		RenderSettings.fog = _fog;
		RenderSettings.fogMode = _fogMode;
		RenderSettings.fogColor = _fogColor;
		RenderSettings.fogDensity = _fogDensity;
		RenderSettings.fogStartDistance = _linFogStart;
		RenderSettings.fogEndDistance = _linFogEnd;
		RenderSettings.ambientLight = _ambientLight;
		RenderSettings.skybox = _skyboxMaterial;
	}
}
