/*
 * Login-method chooser. BeginState resets _entrando, tints the color bar for any franchise other
 * than "balf", and enables the stadium loader. OnPRINOTRALogin and OnFacebookLogin each switch to
 * their login state, and only the first press counts. OnCrearPersonaje installs
 * GUILogin.ServerStCallback and goes straight to the character creator.
 */
using UnityEngine;

public class GUILoginSelect : GUIEstadoBase
{
	private bool _entrando;

	public UITexture barraColor;

	public Color clBarraFranquicias;

	public PathAnimation AnimacionCamara;

	public GameObject Fader;

	public LoadAdditive CargaEstadio;

	public override void BeginState()
	{
		base.BeginState();
		// Reset on every entry, so the buttons work again when a failed login sends the user back
		// here.
		_entrando = false;
		// The franchise name is compared without regard to case, and the tint is skipped when
		// barraColor is not assigned.
		if (!BALF_Settings.Instance.Franquicia.Equals("balf", System.StringComparison.OrdinalIgnoreCase) && barraColor != null)
		{
			barraColor.color = clBarraFranquicias;
		}
		CargaEstadio.enabled = true;
	}

	private void OnCrearPersonaje()
	{
		ComunRed.ServerStatusCallback = GUILogin.ServerStCallback;
		StateManager.Instance.LoadLevel("CreadorPersonaje");
	}

	private void OnPRINOTRALogin()
	{
		if (!_entrando)
		{
			_entrando = true;
			StateManager.Instance.currentState = "GUILoginPRINOTRA";
		}
	}

	private void OnFacebookLogin()
	{
		if (!_entrando)
		{
			_entrando = true;
			StateManager.Instance.currentState = "GUILoginFacebook";
		}
	}

	private void FadeEstadio()
	{
		// The path is reset before Play, so the camera move starts from its beginning each time.
		AnimacionCamara.ResetPath();
		AnimacionCamara.Play(true, true);
		UtilidadesNGUI.PlayAllTweens(Fader, true, true);
	}
}
