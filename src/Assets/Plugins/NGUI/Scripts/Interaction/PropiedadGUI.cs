/*
 * Fills one property cell: WidgetsPropiedad groups the cell's widget references and Asignar writes
 * a Propiedad into them. Asignar first resets the cell to a buyable look, hides the morale or
 * tickets badge whose bonus is zero, and loads the icon from the CDN when there is an image. It
 * then asks the player's property list which state applies. The current skin gets the owned
 * background and title colour; anything else that is not next gets the bought stamp if past or
 * current, and the lock otherwise.
 */
using UnityEngine;

[System.Serializable]
public class WidgetsPropiedad
{
	public UIRemoteTexture spIcono;
	public UISprite spFondo;		
	public UILabel lbNombre;		
	public UILabel lbDescripcion;
	public GameObject Moral;
	public UILabel lbMoral;
	public GameObject Tickets;
	public UILabel lbTickets;
	public GameObject spCandado;
	public GameObject ContenedorModificadores;
	public GameObject SelloComprado;
}

public class PropiedadGUI : MonoBehaviour
{
	public WidgetsPropiedad widgets;
	
	public Propiedad propiedad;
	public Color ColorTituloPropia;
	public Color ColorTitulo;
	
	public void Asignar(Propiedad prop)
	{
		propiedad = prop;
		
		widgets.lbNombre.text = propiedad.nombre;
		widgets.lbDescripcion.text = propiedad.descripcion;			
		NGUITools.SetActive(widgets.spCandado, false);
		NGUITools.SetActive(widgets.SelloComprado, false);
		NGUITools.SetActive(widgets.ContenedorModificadores, true);
		widgets.spFondo.spriteName = "celda-compra";
		
		// Only a nonzero bonus is shown, with a leading plus; energia 5 shows "+5".
		if (propiedad.energia != 0)
		{
			widgets.lbMoral.text = "+"+propiedad.energia.ToString();
		}
		else
		{
			NGUITools.SetActive(widgets.Moral, false);
		}
		
		if (propiedad.tickets != 0)
		{
			widgets.lbTickets.text = "+"+propiedad.tickets.ToString();
		}
		else
		{
			NGUITools.SetActive(widgets.Tickets, false);
		}
		
		// Imagen
		if (propiedad.imagen != null)
		{
			widgets.spIcono.LoadTexture(Config.CDN, propiedad.imagen);
		}				
		
		bool esActualSkin = DatosJugador.Jugador.propiedades.IsActualSkin(propiedad);
		bool esNext = DatosJugador.Jugador.propiedades.IsNext(propiedad);
		bool esPasada = DatosJugador.Jugador.propiedades.IsPasada(propiedad);
		bool esActual = DatosJugador.Jugador.propiedades.IsActual(propiedad);
		widgets.lbNombre.color = ColorTitulo;
		
		if (esActualSkin)
		{
			widgets.spFondo.spriteName = "celda-compra-propia";
			widgets.lbNombre.color = ColorTituloPropia;
		}
		else if (!esNext) // No cumple requisitos aun
		{
			if (esPasada || (esActual && !esActualSkin))
			{
				NGUITools.SetActive(widgets.SelloComprado, true);
			}
			else
			{
				NGUITools.SetActive(widgets.spCandado, true);				
			}
		}
	}
}
