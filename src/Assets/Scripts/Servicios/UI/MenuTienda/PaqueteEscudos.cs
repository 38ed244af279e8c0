/*
 * Fills a shield pack card from a CambioPaquete: its name, localized price text, amounts with dot
 * grouping, an optional free-amount line, and either the normal or the special buy button. The
 * chosen button is the one Bloquear enables or disables. OnComprar sends the pack to Controlador
 * by message.
 */
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class WidgetsPaquete
{
	public UILabel lbCantidad;
	public UIRemoteTexture spTextura;
	public UILabel lbPrecio;
	public UILabel lbCantidadBase;
	public UILabel lbNombre;
	public UILabel lbGratis;
	public UIImageButton btComprar;
	public UIImageButton btComprarEspecial;
}

public class PaqueteEscudos : MonoBehaviour
{
    public WidgetsPaquete widgets;

	public GameObject Controlador;

	private CambioPaquete paqueteActual;

	private UIImageButton _btnComprar;


	public void Asignar(CambioPaquete paquete)
	{
   
		paqueteActual = paquete;
		
		string nombrePaquete = "PRODUCTO SINNOMBRE";	// PRODUCTO SIN NOMBRE

		if(!string.IsNullOrEmpty(paquete.nombre))
		{
			nombrePaquete = paquete.nombre;
		}
	
		int cantidad = 0;
		cantidad = paquete.cantidad;

		// A copy of the invariant culture with ',' for decimals and '.' for groups, so 12500
		// prints as 12.500.
		CultureInfo cultura = (CultureInfo)System.Globalization.CultureInfo.
		    InvariantCulture.Clone();
		cultura.NumberFormat.NumberDecimalSeparator = ",";
		cultura.NumberFormat.NumberGroupSeparator = ".";

		widgets.lbCantidad.text = cantidad.ToString("N0", cultura.NumberFormat);
		widgets.lbPrecio.text = paquete.precioDisplay;
		// The base amount excludes the free part: 1200 with 200 free shows 1.000.
		widgets.lbCantidadBase.text = (paquete.cantidad - paquete.gratis).ToString("N0", cultura.NumberFormat);
		if(paquete.gratis != 0)
		{
			string informato = I18N.GetString("formato_tienda_gratis");
			string stringtodisplay = string.Empty;
			// If the localized pattern fails to format, only the free amount is shown.
			try
			{
				stringtodisplay = string.Format(informato, (paquete.gratis).ToString("N0", cultura.NumberFormat)).ToUpper();
			}
			catch(System.Exception e)
			{
				Debug.LogWarning("Error formatting gratis " + e.Message);
				stringtodisplay = (paquete.gratis).ToString("N0", cultura.NumberFormat);
			}
			widgets.lbGratis.text = stringtodisplay;
		}
		else
		{
			widgets.lbCantidadBase.text = "";
			widgets.lbGratis.text = "";
		}

		_btnComprar = widgets.btComprar;
		// Any nonzero especial swaps in the special button, which then becomes the one Bloquear
		// acts on.
		if(paquete.especial != 0)
		{
			NGUITools.SetActive(widgets.btComprar.gameObject, false);
			NGUITools.SetActive(widgets.btComprarEspecial.gameObject, true);
			_btnComprar = widgets.btComprarEspecial;
		}
		else
		{
			NGUITools.SetActive(widgets.btComprar.gameObject, true);
			NGUITools.SetActive(widgets.btComprarEspecial.gameObject, false);
		}

		widgets.lbNombre.text = nombrePaquete;
        
		if (paquete.imagen != null)
		{
            widgets.spTextura.LoadTexture(Config.CDN, paquete.imagen);
		}		
	}

	/// <summary>
	/// Does nothing before Asignar; when unblocking, it also forces the button sprite's alpha back
	/// to 1.
	/// </summary>
	public void Bloquear(bool estado){ 
		if(_btnComprar != null)
		{
			_btnComprar.isEnabled = !estado; 

			if(!estado){
				UISprite spriteImage = _btnComprar.GetComponentInChildren<UIImageButton>().target;
				if(spriteImage!=null)
				{
					Color colorEnabled = spriteImage.color;
					colorEnabled.a = 1.0f;
					spriteImage.color = colorEnabled;
				}
			}
		}
	}

	public void OnComprar()
	{
		if (Controlador != null)
		{
			// RequireReceiver makes Unity log an error if Controlador has no OnComprar method.
			Controlador.SendMessage("OnComprar", paqueteActual, SendMessageOptions.RequireReceiver);
		}
	}
}
