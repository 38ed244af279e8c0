using UnityEngine;

public class PanelLoading : MonoBehaviour {

	/// <summary>
	/// Referencia al texto del panel informativo.
	/// </summary>
	public UILabel Label;

	/// <summary>
	/// Referencia a la barra de fondo del panel informativo.
	/// </summary>
	public Transform Fondo;

	/// <summary>
	/// Referencia a la barra frontal del panel informativo.
	/// </summary>
	public Transform Frente;

	/// <summary>
	/// Referencia al panel informativo.
	/// </summary>
	public GameObject ContenedorProgreso;

	/// <summary>
	/// Proceso de 0 a 1 que será aplicado a la barra frontal del panel.
	/// </summary>
	public float Progreso
	{
		get 
		{
			// Ratio of the front bar to the back bar: 100 / 400 gives 0.25.
			return Frente.localScale.x / Fondo.localScale.x;
		}

		set
		{
			// The front bar also copies the back bar's y and z scale.
			Vector3 localScale = Fondo.localScale;
			localScale.x = localScale.x * value;
			Frente.localScale = localScale;
		}
	}
}
