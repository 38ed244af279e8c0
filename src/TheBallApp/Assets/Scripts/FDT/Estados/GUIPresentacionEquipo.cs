using UnityEngine;

/// <summary>
/// Presentación del jugador en su nuevo equipo (rueda de prensa) tras aceptar una oferta de liga.
/// GUISeleccionarEquipo la prepara con Setup y pasa a este estado; al continuar se va a la escena
/// Retos (el estado inicial GUILigas ya lo ha dejado pedido GUISeleccionarEquipo).
/// </summary>
public class GUIPresentacionEquipo : GUIEstadoBase
{
	public UILabel lbNombreJugador;
	public UILabel lbNombreEquipo;
	public UILabel lbDivision;

	/// <summary>Tweens de entrada de los carteles de la presentación.</summary>
	public GameObject goCarteles;

	string _nombreJugador;
	string _nombreEquipo;
	int _division;

	/// <summary>
	/// Datos de la presentación: quién ficha, por qué equipo y en qué división.
	/// </summary>
	public void Setup(string nombreJugador, string nombreEquipo, int division)
	{
		_nombreJugador = nombreJugador;
		_nombreEquipo = nombreEquipo;
		_division = division;
		PonerTextos();
	}

	public override void BeginState()
	{
		base.BeginState();
		PonerTextos();
		if (goCarteles != null)
		{
			UtilidadesNGUI.PlayAllTweens(goCarteles, true, true);
		}
	}

	void PonerTextos()
	{
		if (lbNombreJugador != null)
		{
			lbNombreJugador.text = (_nombreJugador ?? string.Empty).ToUpper();
		}
		if (lbNombreEquipo != null)
		{
			lbNombreEquipo.text = (_nombreEquipo ?? string.Empty).ToUpper();
		}
		if (lbDivision != null)
		{
			lbDivision.text = string.Format(I18N.GetString("oferta_formato_division"), _division).ToUpper();
		}
	}

	public void OnContinuar()
	{
		StateManager.Instance.LoadLevel("Retos");
	}

	public override void OnEscape()
	{
		OnContinuar();
	}
}
