/*
 * Each handler writes a network environment name into BALF_Settings and then loads the Preloader
 * scene.
 */
using UnityEngine;

public class EnvSelector : MonoBehaviour
{
	void OnDev()
	{
		BALF_Settings.Instance.NetEnviron = "dev";
		Application.LoadLevel("Preloader");
	}

	void OnQA()
	{
		BALF_Settings.Instance.NetEnviron = "qa";
		Application.LoadLevel("Preloader");
	}

	void OnPreprod()
	{
		BALF_Settings.Instance.NetEnviron = "preprod";
		Application.LoadLevel("Preloader");
	}

	void OnRelease()
	{
		BALF_Settings.Instance.NetEnviron = "release";
		Application.LoadLevel("Preloader");
	}
}
