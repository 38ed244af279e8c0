/*
 * Fills a player preview card with the shirt number, the name in upper case, a portrait and a
 * colored sprite. A texture passed in is used directly; otherwise the portrait is loaded from
 * Config.CDN when jugador.imagen is set. The sprite color follows the position group only when no
 * texture was passed and the position is nonzero. Otherwise the color is ColorTu and the name
 * turns black.
 */
using UnityEngine;

public class VistaPreviaJugador : MonoBehaviour
{
	public UILabel LabelDorsal;

	public UILabel LabelJugador;

	public UISprite SpriteColorJugador;

	public UIRemoteTexture TexturaJugador;

	public Color ColorPortero;

	public Color ColorDefensa;

	public Color ColorCentral;

	public Color ColorDelantero;

	public Color ColorTu;

	public void Actualizar(Retos.JugadorPartido jugador, Texture2D textura_jugador)
	{
		LabelDorsal.text = jugador.numero.ToString();
		LabelJugador.text = jugador.nombre.ToUpper();
		// A passed texture takes priority over jugador.imagen; with neither, the portrait is left
		// as it was.
		if (textura_jugador != null)
		{
			TexturaJugador.GetComponent<UITexture>().mainTexture = textura_jugador;
		}
		else if (jugador.imagen != null)
		{
			TexturaJugador.LoadTexture(Config.CDN, jugador.imagen);
		}
		// ColorTu also stays for any position value not handled in the switch.
		Color color = ColorTu;
		if (jugador.posicion != 0 && textura_jugador == null)
		{
			switch ((EJugadorPosiciones)jugador.posicion)
			{
			case EJugadorPosiciones.Portero:
				color = ColorPortero;
				break;
			case EJugadorPosiciones.Delantero:
			case EJugadorPosiciones.SegundoDelantero:
				color = ColorDelantero;
				break;
			case EJugadorPosiciones.DefensaLateralDerecho:
			case EJugadorPosiciones.DefensaCentralDerecho:
			case EJugadorPosiciones.DefensaCentralIzquierdo:
			case EJugadorPosiciones.DefensaLateralIzquierdo:
				color = ColorDefensa;
				break;
			case EJugadorPosiciones.CentrocampistaMedioDerecho:
			case EJugadorPosiciones.CentrocampistaMedioDefensivo:
			case EJugadorPosiciones.CentrocampistaMedioCentro:
			case EJugadorPosiciones.CentrocampistaMedioIzquierdo:
				color = ColorCentral;
				break;
			}
		}
		else
		{
			// LabelJugador.color is set only in this branch; the other branch leaves it unchanged.
			LabelJugador.color = Color.black;
		}
		SpriteColorJugador.color = color;
	}
}
