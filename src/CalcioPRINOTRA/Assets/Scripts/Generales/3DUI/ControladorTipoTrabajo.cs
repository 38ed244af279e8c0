/*
 * Drives a pair of draggable icons for one job type. Configurar sets the title from I18N and gives
 * both children the type, icon and background color at a shared position. Desactivar hides the
 * child passed in, and RecargarElemento shows a hidden child again, the first before the second.
 */
using UnityEngine;

public class ControladorTipoTrabajo : MonoBehaviour {
	public UILabel lbTitulo;
	public UISprite spFondo;
	public Carrera.TiposTrabajo tipo;
	public TrabajoDrag goHijo1;
	public TrabajoDrag goHijo2;
	
	bool bHijo1Enabled = true;
	bool bHijo2Enabled = true;
	
	public void Configurar(Vector3 center) {
		lbTitulo.text = I18N.GetString("carrera_tipo_"+Carrera.GetTipoString(tipo)).ToUpper();
		
		
		goHijo1.tipo = tipo;
		goHijo1.spIcono.spriteName = "ico-" +	Carrera.GetTipoString(tipo);
		goHijo1.spFondo.color = spFondo.color;
		NGUITools.SetActive(goHijo1.gameObject, true);
		goHijo1.transform.position = center;
		
		goHijo2.tipo = tipo;
		goHijo2.spIcono.spriteName = "ico-" + Carrera.GetTipoString(tipo);
		goHijo2.spFondo.color = spFondo.color;
		NGUITools.SetActive(goHijo2.gameObject, true);
		goHijo2.transform.position = center;
	}
	

	
	/// <summary>
	/// Restores at most one child per call.
	/// </summary>
	public void RecargarElemento() {
		if (!bHijo1Enabled) {
			NGUITools.SetActive(goHijo1.gameObject, true);
			bHijo1Enabled = true;
		} else if (!bHijo2Enabled) {
			NGUITools.SetActive(goHijo2.gameObject, true);
			bHijo2Enabled = true;
		}
	}
	
	public void Desactivar( TrabajoDrag tr) {
		if (goHijo1 == tr) {
			NGUITools.SetActive(goHijo1.gameObject, false);
			bHijo1Enabled = false;
		}
		
		if (goHijo2 == tr) {
			NGUITools.SetActive(goHijo2.gameObject, false);
			bHijo2Enabled = false;
		}
	}
}
