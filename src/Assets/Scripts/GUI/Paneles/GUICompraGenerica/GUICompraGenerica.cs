using UnityEngine;
using GooglePlayGames.BasicApi;

public class GUICompraGenerica : GUIPanelesFront {        
			
		#region GUICompraGenerica
		///<summary>Compra a traves del boton de compra de Dinero</summary>
		private void OnComprarDinero(){
			// Each button queues the matching store and then closes this panel.
			ColaMensajes.EncolarMensajeTiendaDinero();
			OnCerrar();
		}

		///<summary>Compra a traves del botón de compra de Escudos</summary>
		private void OnComprarEscudos(){
			ColaMensajes.EncolarMensajeTiendaEscudos();
			OnCerrar();
		}
		#endregion
}
