/*
 * Shop entry whose Activo property hides FondoOcultable when set true and shows it when set false.
 */
using UnityEngine;
using com.ootii.Messages;
using GooglePlayGames.BasicApi;

public class ElementoTiendaGratis : MonoBehaviour {
		////ATRIBUTOS EDITOR
		public GameObject FondoOcultable;
		public UILabel LabelEscudos;
		public UILabel LabelDescripcion;




		////ATRIBUTOS SCRIPT/////
		private bool _activo;
		public bool Activo {
			get {
				return this._activo;
			}
			set {
				// The value is stored before Activar runs, so the getter already reports the new
				// state.
				this._activo = value;
					this.Activar (_activo);
			}
		}
		





		////METODOS////


		private void Activar(bool acc){
			NGUITools.SetActive (this.FondoOcultable, !acc);
		}
}
