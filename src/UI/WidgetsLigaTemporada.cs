/*
 * Fills the season summary panel of a league: season number, the player's position and points, a
 * description, and the score, names and shields of the last match played. The panel offers no play
 * action and hides its abandon button. Abandoning goes through a server confirmation message
 * before the controller is called.
 */
using UnityEngine;

public class WidgetsLigaTemporada : PanelLiga {
	public UILabel lbTemporada;
	public UILabel lbPosicion;
	public UILabel lbPuntos;
	public WidgetsPartidoLiga ultimoPartido;
	public UILabel lbDescripcion;
	public GameObject btnAbandonar;
	
	public override void Asignar(Liga liga, GUILigas ctrl){
		base.Asignar(liga , ctrl);
		
		Actualizar();
	}
	
	public override void Actualizar(){
		EquipoLiga equipoMio = ligaActual.GetMio();
		
		// Without the player's own team nothing is redrawn, so the labels keep whatever they
		// showed before.
		if(equipoMio == null){
			Debug.Log("No encuentro mi equipo en la liga");
			return;
		}

		bool toca_copa = ligaActual.tocacopa;
		
		lbTemporada.text = string.Format(I18N.GetString("ligas_temporada") , ligaActual.temporada.ToString()).ToUpper();
		
		if(ligaActual.ultimopartido != null){
			NGUITools.SetActive(ultimoPartido.EquipoDerecho.ecEscudo.gameObject , true);
			NGUITools.SetActive(ultimoPartido.EquipoIzquierdo.ecEscudo.gameObject , true);
			
			// The whole score goes on the left team's result label as r1 - r2, for example 3 - 1.
			ultimoPartido.EquipoIzquierdo.lbResultado.text = ligaActual.ultimopartido.r1.ToString() + " - " + ligaActual.ultimopartido.r2.ToString();
			ultimoPartido.EquipoIzquierdo.lbNombre.text = ligaActual.ultimopartido.equipoAnfitrion.mio ? Config.Cuenta.equipoactual.datosbaseequipo.nombreequipo : ligaActual.ultimopartido.equipoAnfitrion.datosbaseequipo.nombreequipo;
			
			// Shields are taken in this order: the player's own shield, then an image, then a JSON
			// description. With none of these, the shield is left as it was.
			if(ligaActual.ultimopartido.equipoAnfitrion.mio){
				ultimoPartido.EquipoIzquierdo.ecEscudo.ConfigurarMiEscudo();
			}else if(ligaActual.ultimopartido.equipoAnfitrion.datosbaseequipo.imagenescudo != null){
				ultimoPartido.EquipoIzquierdo.ecEscudo.Configurar(ligaActual.ultimopartido.equipoAnfitrion.datosbaseequipo.imagenescudo);
			}else if(ligaActual.ultimopartido.equipoAnfitrion.datosbaseequipo.jsonescudo != null){
				ultimoPartido.EquipoIzquierdo.ecEscudo.Configurar(ligaActual.ultimopartido.equipoAnfitrion.datosbaseequipo.jsonescudo);
			}
			
			ultimoPartido.EquipoDerecho.lbNombre.text = ligaActual.ultimopartido.equipoVisitante.mio ? Config.Cuenta.equipoactual.datosbaseequipo.nombreequipo : ligaActual.ultimopartido.equipoVisitante.datosbaseequipo.nombreequipo;
			
			if(ligaActual.ultimopartido.equipoVisitante.mio){
				ultimoPartido.EquipoDerecho.ecEscudo.ConfigurarMiEscudo();
			}else if(ligaActual.ultimopartido.equipoVisitante.datosbaseequipo.imagenescudo != null){
				ultimoPartido.EquipoDerecho.ecEscudo.Configurar(ligaActual.ultimopartido.equipoVisitante.datosbaseequipo.imagenescudo);
			}else if(ligaActual.ultimopartido.equipoVisitante.datosbaseequipo.jsonescudo != null){
				ultimoPartido.EquipoDerecho.ecEscudo.Configurar(ligaActual.ultimopartido.equipoVisitante.datosbaseequipo.jsonescudo);
			}
		}else{
			NGUITools.SetActive(ultimoPartido.EquipoDerecho.ecEscudo.gameObject , false);
			NGUITools.SetActive(ultimoPartido.EquipoIzquierdo.ecEscudo.gameObject , false);
			
			ultimoPartido.EquipoIzquierdo.lbResultado.text = string.Empty;
			ultimoPartido.EquipoIzquierdo.lbNombre.text = string.Empty;
			
			ultimoPartido.EquipoDerecho.lbNombre.text = string.Empty;
		}
		
		lbDescripcion.text = toca_copa ? I18N.GetString("retos_copa_descripcion").ToUpper() : ligaActual.descripcion; 
		// During a cup round, position and points are not rewritten and keep their previous text.
		if(!toca_copa){
			lbPosicion.text = equipoMio.posicion.ToString();
			lbPuntos.text = equipoMio.p.ToString();
		}

		if(btnAbandonar != null) {
			NGUITools.SetActive(btnAbandonar, false);
		}
	}
	
	/// <summary>
	/// The season panel never offers the play button.
	/// </summary>
	public override void ConfigurarBotonJugar(BotonJugarLiga btnJugar) {
		NGUITools.SetActive(btnJugar.goBotonJugar , false);
	}
	
	public void OnPremios(){
		Controlador.OnPremios();
	}

	public void OnAbandonar() {
		ErrorRedBase mensaje = Config.Localizacion.GetMensaje("ligas_confirmacionabandono");
		// With no localized confirmation message, nothing is queued and the league is not
		// abandoned.
		if (mensaje != null) {
			ColaMensajes.EncolarMensajeBasicoServerConfirmacion(mensaje, OnAbandonarRealmente);
		}
	}

	public void OnAbandonarRealmente(bool aceptar) {
		// Only an accepted confirmation reaches the controller.
		if(!aceptar) {
			return;
		}
		
		Controlador.OnAbandonar();
	}
}
