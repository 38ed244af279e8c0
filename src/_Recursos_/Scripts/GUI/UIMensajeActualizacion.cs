/*
 * Shows an update notice with the imported account's coin count and logs an event when shown.
 * OnCancelar plays the tweens in reverse once, then optionally sends notifyMessage to
 * notifyObject, logs a closed event and destroys the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMensajeActualizacion : MonoBehaviour
{
    public UILabel lblCantidadEscudos;
    public GameObject notifyObject = null;
    public string notifyMessage = null;

    /// <summary>
    /// Guards against a second cancel starting another close while the first is still animating.
    /// </summary>
    bool cancelando;
	
	void Start ()
	{
	    if (Config.Cuenta != null && Config.Cuenta.accountimported != null)
	        lblCantidadEscudos.text =
	            Config.Cuenta.accountimported.coins.ToString();
	    this.cancelando = false;
    	GA.API.Design.NewEvent("MensajeActualizacion:Mostrado");
	}

    void OnCancelar()
    {
        if (!this.cancelando)
        {
            this.StartCoroutine(this.RutinaCancelar());
        }
    }

    System.Collections.IEnumerator RutinaCancelar()
    {
        this.cancelando = true;
        float t = UtilidadesNGUI.PlayAllTweens(this.gameObject,false,false,2);
        yield return new WaitForSeconds(t);

        // The notification is sent only when both a target and a message name are set.
        if (this.notifyObject != null && !string.IsNullOrEmpty(this.notifyMessage))
        {
            this.notifyObject.SendMessage(this.notifyMessage, SendMessageOptions.DontRequireReceiver);
        }
		GA.API.Design.NewEvent("MensajeActualizacion:Cerrado");
        UnityEngine.Object.Destroy(this.gameObject, 0.05f);
    }
}
