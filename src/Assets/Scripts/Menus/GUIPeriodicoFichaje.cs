/*
 * Shows the newspaper signing screen with the player's name and a 512×512 portrait taken from the
 * 3D character in a photo pose. BeginState reads the name and starts PrepararFoto. That coroutine
 * shows a spinner and, when a franchise offer exists, puts the character in the team's official
 * kit. It then waits for the character and the screenshot and restores the saved look. The accept
 * and back buttons only switch states.
 */
using System;
using UnityEngine;
using System.Collections;

public class GUIPeriodicoFichaje : GUIEstadoBase
{
    public UILabel lbNombreJugador;

    public Transform Jugador;
    public ScreenshotCamera CamaraScreenShotsPeriodico;
    public UITexture TexturaRetrato;


    public GameObject txSpinner;

    private Character _characterJugador;

    public override void BeginState()
    {
        base.BeginState();

        GUIDatosPersonaje _datos = StateManager.Instance.GetComponentInChildren<GUIDatosPersonaje>();
        _characterJugador = Jugador.GetComponentInChildren<Character>();

        lbNombreJugador.text = _datos.NombreJugador;

        pnFullScreen.MostrarFondo("fondocrearavatar");

        StartCoroutine(PrepararFoto());
    }

    IEnumerator PrepararFoto()
    {
        
        NGUITools.SetActive(txSpinner, true);
        
        // Saves the character's current setup before posing.
        this._characterJugador.SaveConfig();
        this._characterJugador.StopIdle();
        this._characterJugador.StopAllAnims();

        // Faces the character straight at the camera for the photo.
        this._characterJugador.GetComponent<ControlesJugador>().SetRotacion(0);

        this._characterJugador.PlayAnimation("posefoto", true);
        
        // Guardamos para mas tarde la config del jugador
		bool franquicia = false;
		string config = String.Empty;
		
		if(Config.ConfigActual != null && Config.ConfigActual.config.ofertafranquicia != null)
		{
			franquicia = true;
			// The current look is kept as a string so it can be restored after the kit swap.
			config = this._characterJugador.GetConfigString();
			_characterJugador.ShowFromEquipo(Config.ConfigActual.config.ofertafranquicia.datosequipo.equipacionoficial);
		}

        // The kit change may take frames to load, so the shot waits for it.
        while (this._characterJugador.IsCharacterReady == false)
        {
            yield return new WaitForEndOfFrame();
        }
        
        

        this.CamaraScreenShotsPeriodico.RequestScreenshot(512, 512);

        while (this.CamaraScreenShotsPeriodico.ScreenShotReady == false)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // Restores the look kept before the kit swap; without a franchise offer nothing was
        // changed.
        if(franquicia)
        {
        	_characterJugador.ShowFromConfig(config);	
        }

        this._characterJugador.GoIdle();

        this.TexturaRetrato.mainTexture = this.CamaraScreenShotsPeriodico.LastScreenShot;

        NGUITools.SetActive(txSpinner, false);
    }




    public void OnAceptar()
    {
        StateManager.Instance.currentState = "GUIFirmaContrato";
    }

    public void OnAtras()
    {
        StateManager.Instance.currentState = "GUIDatosPersonaje";
    }
}
