using UnityEngine;
using System.Collections;

/// <summary>
/// Controla la pantalla MenuRivales
/// </summary>
public class GUIMenuRival : GUIEstadoBase
{
	// *******************************
	// CONFIGURACION
	// Configuracion de la UI
	//
	// Filas y columnas de la lista de rivales
	public int RivalesFilas=2;		// (solo informativo)
	/// <summary>
	/// ObtenerIndiceRival also uses this value, so changing it shifts which rival each SelectRivalN
	/// button picks.
	/// </summary>
	public int RivalesColumnas=3;	// (solo informativo)

	// Colores de los distintos niveles de desafio
	public Color ColorFacil;
	public Color ColorNormal;
	public Color ColorDesafiante;
	public Color ColorImbatible;
	public Color ColorDificil;

	// ************************
	// DATOS
	// Textura que aparece por defecto si no hay otra cosa
	public Texture2D TexturaNoJugador;
	//

	// *******************
	// DATOS INTERNOS
	// Flag para controlar la recepcion de datos
	private bool _pidiendoListaRivales = false;	// true si acabo de mandar un mensaje para pedir la lista

	// Lista de rivales descargada
	private Retos.Rival[] _listadoRivales;



	// **************************************
	// REFERENCIAS A CELDAS Y BOTONES
	//
	// Ventana principal que contendrá todo
	public GameObject Ventana;
	// Lista de celdas con los rivales
	public GameObject[] CeldasRivales;
	// Boton de cerrar
	public GameObject BotonCerrar;
	// Boton de recargar
	public GameObject BotonRecargar;
	// Spinner
	public GameObject Spinner;
	// Etiqueta de recarga
	public GameObject LabelRecargar;

	// Referencia al boton de cerrar
	private UIButtonTween _btnTweenCerrar;

	// Propiedades del spinner
	private TweenRotationAlternative _spinnerRotation;

	// Margen sobre el delay de recargar
	public float DelayRecarga = 10;

	private void MostrarBotonRecargar(bool show)
	{
		NGUITools.SetActive(BotonRecargar, show);
	}
	
	public override void Start()
	{
		base.Start();
	}
	

	
	/// <summary>
	/// The list is replaced only when it is non-null and the error reports OK. The error object is
	/// read on both paths, so the callback must always pass one.
	/// </summary>
	private void RecibirListaRivales(ErrorRedBase error, Retos.ListaRivales listado)
	{
		if (listado!=null && error.isOK)
		{
			
			this._listadoRivales = listado.rivales;
			ActualizarListaRivales();
		}
		else
		{
			ColaMensajes.EncolarMensajeBasico("ERROR", error.mensaje);
		}
	}

	private void ReloadList()
	{
		DoReloadList(false);
	}

	/// <summary>
	/// Keeps _pidiendoListaRivales true for DelayRecarga seconds, so reloads happen at most once
	/// per delay no matter when the server answers. The spinner runs for the same span.
	/// </summary>
	private IEnumerator RutinaRecargaRivales()
	{
		this._pidiendoListaRivales = true;
		this._spinnerRotation.enabled = true;
		this._spinnerRotation.Play(true);
		NGUITools.SetActive(LabelRecargar, false);

		yield return new WaitForSeconds(DelayRecarga);
		
		NGUITools.SetActive(LabelRecargar, true);
		this._pidiendoListaRivales = false;
		this._spinnerRotation.Reset();
		this._spinnerRotation.enabled = false;

		
	}

	/// <summary>
	/// This is ignored while the cooldown from a previous reload is running. The cooldown starts
	/// alongside the request, so a fast reply does not end it early.
	/// </summary>
	private void DoReloadList(bool primera_vez)
	{
		// No recargamos hasta que la corrutina de recargar ha acabado
		if (!this._pidiendoListaRivales)
		{
			
			// ocultamos las celdas
			for(int i=0;i<CeldasRivales.Length;i++)
			{
				// Each cell is activated briefly because GetComponentInChildren skips inactive
				// objects. The default texture is set, and the cell is hidden again until data
				// arrives.
				NGUITools.SetActive(CeldasRivales[i], true);

				// añadimos la imagen por defecto
				UITexture celdaText = CeldasRivales[i].GetComponentInChildren<UITexture>();
				if (celdaText!=null)
				{
					celdaText.mainTexture = this.TexturaNoJugador;
					celdaText.MarkAsChanged();
				}

				NGUITools.SetActive(CeldasRivales[i], false);
			}
					
			// Arrancamos la corrutina para recargarlos
			StartCoroutine(this.RutinaRecargaRivales());
			
			// Pedimos la lista de rivales
			StartCoroutine(UtilidadesRedRetos.GetRivales(RecibirListaRivales));
		}

	}



	// Reactiva el texture al instante indicado
	private IEnumerator EnableDelayed(UITexture cmp, float time)
	{
		yield return new WaitForSeconds(time);
		cmp.enabled = true;
	}


	/// <summary>
	/// This assumes _listadoRivales is set; it is only called after a successful reply. Cells past
	/// the end of the list are hidden: with six cells and four rivals, cells 4 and 5 are hidden.
	/// </summary>
	private void ActualizarListaRivales()
	{
		// Para las celdas tenemos que recorrer la lista Rivales, con cuidado de no pasarnos
		
		for(int i=0;i<CeldasRivales.Length;i++)
		{
			// Actualizamos la celda
			GameObject celda = CeldasRivales[i];
			
			
			// Obtenemos los datos de este rival
			if (i<_listadoRivales.Length)
			{
				Retos.Rival r = _listadoRivales[i];
				
				// Activamos la celda
				NGUITools.SetActive(celda, true);
				
				// Ponemos todos los textos activos
				UtilidadesNGUI.PlayAllTweens(celda, true, true);
				
				foreach(UILabel text in celda.GetComponentsInChildren<UILabel>())
				{
					// Labels are matched by GameObject name, so a label renamed in the scene is
					// left untouched.
					switch (text.name)
					{
					case "LabelPosicion":
						if (Torneos.GetId()!=null) // Si es modo retos la posicion no nos importa
						{
							// A missing position shows as 0.
							int pos = r.posicion.GetValueOrDefault();
							string pos_string = I18N.GetString("retos_posicion");
							
							text.text = string.Format("{0}: {1}º", pos_string.ToUpper(), pos);
						}
						else
						{
							text.text = string.Empty;
						}
						break;
					case "LabelNombre":
						text.text = r.nombre.ToUpper();
						break;
					case "LabelNivel":
						switch((Retos.NivelDesafio)r.niveldesafio)
						{
						case Retos.NivelDesafio.FACIL:
							text.text = I18N.GetString("nivel_facil").ToUpper();
							text.color = this.ColorFacil;
							break;
						case Retos.NivelDesafio.NORMAL:
							text.text = I18N.GetString("nivel_normal").ToUpper();
							text.color = this.ColorNormal;
							break;
						case Retos.NivelDesafio.DESAFIANTE:
							text.text = I18N.GetString("nivel_desafiante").ToUpper();
							text.color = this.ColorDesafiante;
							break;
						case Retos.NivelDesafio.DIFICIL:
							text.text = I18N.GetString("nivel_dificil").ToUpper();
							text.color = this.ColorDificil;
							break;
						case Retos.NivelDesafio.IMBATIBLE:
						// Unknown challenge levels fall through to the unbeatable text and colour.
						default:
							text.text = I18N.GetString("nivel_imbatible").ToUpper();
							text.color = this.ColorImbatible;
							break;
						}
						break;
					
					}
				}
				
				
				
				// Ponemos la textura si tiene
				UIEscudoConfigurable escudo = celda.GetComponentInChildren<UIEscudoConfigurable>();
				if (escudo!=null)
				{
					// The image takes precedence over the JSON shield. With neither, the shield
					// keeps whatever this cell showed before.
					if (r.datosbaseequipo.imagenescudo!=null)
					{
						escudo.Configurar(r.datosbaseequipo.imagenescudo);
					}
					else if (r.datosbaseequipo.jsonescudo!=null)
					{
						escudo.Configurar(r.datosbaseequipo.jsonescudo);
					}
				}
				
				
				
			}
			else
			{
				// Ocultamos la celda
				NGUITools.SetActive(celda, false);
			}
		}
		
		
		
		
	}


	/// <summary>
	/// Metodo para acceder a los rivales
	/// </summary>
	/// <param name="row">Fila del rival</param>
	/// <param name="col">Columna del rival</param>
	/// <returns></returns>
	private int ObtenerIndiceRival(int row, int col)
	{
		// Indexing is row-major: with 3 columns, row 1 column 2 gives 1*3+2 = 5, the sixth rival.
		return row*RivalesColumnas+col;
	}
	
	private Retos.Rival ObtenerRival(int row, int col)
	{
		// Returns null when the list has not arrived yet or the slot is past its end.
		if (this._listadoRivales!=null) // existe la lista
		{
			int pos = ObtenerIndiceRival(row,col);
			if (pos<this._listadoRivales.Length) // Esta en el rango particular
			{
				return this._listadoRivales[ObtenerIndiceRival(row,col)];
			}
			else
			{
				
				return null;
			}
		}
		else
		{
			return null;
		}
	}
	
	// Metodos para seleccionar a los rivales
	private void SelectRival(int row, int col)
	{
		Retos.LimpiarDatos();
		
		// A null rival from an empty slot is stored as the selection as is.
		Retos.RivalSeleccionado = ObtenerRival(row, col);
		
		ReturnSelected();
	}
	
	private void SelectRival1()
	{
		SelectRival(0,0);
	}
	
	private void SelectRival2()
	{
		SelectRival(0,1);
	}

	private void SelectRival3()
	{
		SelectRival(0,2);
	}

	private void SelectRival4()
	{
		SelectRival(1,0);
	}

	private void SelectRival5()
	{
		SelectRival(1,1);
	}

	private void SelectRival6()
	{
		SelectRival(1,2);
	}

	private IEnumerator ReturnToPreviousAnim()
	{
		// Activamos el tweener de la ventana
		float time = UtilidadesNGUI.PlayAllTweensNoRec(this.Ventana, false, false);

		// Waits for the closing tweens to finish so the window animates out before the state
		// changes.
		yield return new WaitForSeconds(time);
		
		// Outside tournaments this goes back to the previous state; in a tournament it goes to the
		// tournament selector.
		if (Torneos.GetId()==null)
		{
			StateManager.Instance.currentState = StateManager.Instance.prevState;
		}
		else
		{
			StateManager.Instance.currentState = "GUISeleccionarTorneo";
		}
	}
	
	private IEnumerator SelectCharacter()
	{
		// Activamos el tweener de la ventana
		float time = UtilidadesNGUI.PlayAllTweensNoRec(this.Ventana, false, false);
		
		yield return new WaitForSeconds(time);
		
		// Si no estamos en modo torneo
		if (Torneos.GetId()==null)
		{
			StateManager.Instance.currentState = StateManager.Instance.prevState;
		}
		else
		{
			// In tournament mode, choosing a rival moves on to GUISeleccionarRival instead of the
			// previous state.
			StateManager.Instance.currentState = "GUISeleccionarRival";
		}
	}
	
	private void ReturnToPrevious()
	{
		// Coroutines started by name are looked up at run time, so renaming ReturnToPreviousAnim
		// or SelectCharacter only fails when the button is used.
		this.StartCoroutine("ReturnToPreviousAnim");
	}
	
	private void ReturnSelected()
	{
		this.StartCoroutine("SelectCharacter");
	}

	
	public override void BeginState()
	{
	
			base.BeginState();
			// Stopping coroutines can leave the cooldown flag set from a previous visit. It is
			// reset next, or DoReloadList would never request again.
			StopAllCoroutines();

			_pidiendoListaRivales = false;

			// This must be fetched before DoReloadList, whose coroutine uses the spinner straight
			// away.
			_spinnerRotation = this.Spinner.GetComponentInChildren<TweenRotationAlternative>();
		

			// Mostramos el boton recargar si no estamos en torneos
			MostrarBotonRecargar(Torneos.GetId()==null);		
			
			// Y sacamos la lista
			DoReloadList(true);
		
			UtilidadesNGUI.PlayAllTweensNoRec(this.Ventana, true, false);

	}
	
}
