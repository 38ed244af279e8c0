using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// World-map career screen. It builds the country and city nodes, pans and pinch-zooms the map, and
/// keeps the right panel's day countdown up to date.
/// </summary>
public class GUICarrera : GUIEstadoBase {

	#region "MEMBERS"

	//Fader
	public UISprite	FaderMapa;
	private TweenAlpha	_tweenFader;
	public float TiempoFade = 0.5f;

	public Camera CamaraMapamundi;
	private Transform _transCamMapaMundi;

	public GameObject MapaMundi;
	private Transform _transMapaMundi;

	public GameObject PrefabCiudad;
	public GameObject CiudadesParent;

	public Material MaterialCompleto;
	public Material MaterialIncompleto;
	public Material MaterialBloqueado;
	public Material MaterialActivo;

	public Transform AnclaCamaraCerca;
	public Transform AnclaCamaraLejos;

	public GameObject RaizCiudades;

	public float MinimoFOVCamara = 25f;

	public UILabel Titulo;

	public GameObject ElementosCarrera;

	public DatosCiudadCarrera ciudadActual;
	private Vector3 target3dPos;
	private Vector2 _scroll; // Scrollbar
	public WidgetsPanelDerechoCarrera panelDerecho;

	private Vector3 _tmp;
	public Vector2 Limites;
	public Vector2 LimitesZoom;

	private DatosPaisCarrera paisEnZoom;

	public bool _firstTimeZoom = true;
	private bool cargaInicialRealizada;

	private float minPinchSpeed = 0.5f;
	public float VelocidadScrollConZoom = 8e-06f;
	public float VelocidadScrollSinZoom = 8e-05f;

	#endregion

	#region "UNITY METHODS"
	public override void Awake(){
		base.Awake();

		//TWEEN FADER
		FaderMapa.alpha = 1f;
		_tweenFader = FaderMapa.GetComponent<TweenAlpha>();

		_transCamMapaMundi = CamaraMapamundi.transform;
		_transMapaMundi = MapaMundi.transform;
		_tmp = new Vector3();

		NGUITools.SetActive(ElementosCarrera, false);
	}

	public override void Start(){
		base.Start();
		_scroll = new Vector2();
		target3dPos = new Vector3();
	}
	#endregion

	#region "METHODS"

	IEnumerator DeActivateIn(GameObject obj, float secs){
		yield return new WaitForSeconds(secs);
		NGUITools.SetActive(obj, false);
	}

	/// <summary>
	/// Fija el rango de alpha del fader entre from y to durante secs segundos
	/// </summary>
	/// <param name="from"></param>
	/// <param name="to"></param>
	/// <param name="secs"></param>
	private void Fade(float from, float to, float secs, bool reset, bool deactiv){
		NGUITools.SetActive(FaderMapa.gameObject, true);
		FaderMapa.alpha = from;
		_tweenFader.from = from;
		_tweenFader.to = to;
		_tweenFader.duration = secs;
		_tweenFader.Play(true);
		if(reset) _tweenFader.Reset();
		// With deactiv false the fader stays active and opaque after the tween.
		if(deactiv) StartCoroutine(DeActivateIn(FaderMapa.gameObject, secs));
	}

	#endregion

	#region "OVERRIDE METHODS"

	public override void BeginState() {
		base.BeginState();

		Retos.LimpiarDatos();

		MapaMundi.transform.position = Vector3.zero;

		CamaraMapamundi.enabled = true;

		// There are three entry cases: already zoomed in this session, restoring the last zoom
		// saved in the career data, or the far view.
		if(paisEnZoom != null){
			CamaraMapamundi.transform.position = AnclaCamaraCerca.position;
			CamaraMapamundi.transform.rotation = AnclaCamaraCerca.rotation;
			CentrarEnCiudadActual();
		}else if(DatosJugador.Jugador != null && DatosJugador.Jugador.carrera != null && DatosJugador.Jugador.carrera._ultimoPaisZoom != null){
			ActivarPais(DatosJugador.Jugador.carrera._ultimoPaisZoom);
		}else{
			CamaraMapamundi.transform.position = AnclaCamaraLejos.position;
			CamaraMapamundi.transform.rotation = AnclaCamaraLejos.rotation;
		}

		//Actualizar carrera si fuera necesario
		if(DatosJugador.Jugador.carrera == null){
			DatosJugador.ActualizarCarreraCompleta();
		}else{
			cargaInicialRealizada = true;
			InicializarCiudadesYPaises();
			ConfigurarPanelDerechoFull();
		}

		NGUITools.SetActive(ElementosCarrera, true);
	}

	private void InicializarCiudadesYPaises(){

		var time = Time.time;

		//INCIAR TUTORIAL
		if(DatosJugador.Jugador.carrera.primeracceso){
			DatosJugador.Jugador.carrera.primeracceso = false;
			ColaMensajes.EncolarMensajeTutorial(string.Empty, I18N.GetString("tutorial_carrera_1").ToUpper(), "tutorialcarrera");
		}

		RecalcularCiudadActual();

		bool creado = false;

		// Creates the anchor objects that the Find calls below depend on.
		CrearNodosMapa();
		creado = true;

		NodoMapa prevNodoMapaPais = null;
		NodoMapa prevNodoMapaCiudad = null;
		foreach(DatosPaisCarrera pais in DatosJugador.Jugador.carrera.paises){

			//ignorar paises que no se han desbloqueado
			if(pais.indice > ciudadActual.pais.indice + 1){
				break;
			}

			//INSTANCIAR PAIS
			var currNodoMapaPais = RaizCiudades.transform.Find(pais.clave.ToUpper())?.GetComponent<NodoMapa>();
			// Existing nodes are reused after a refresh. Links are only set when a node is
			// created.
			if(currNodoMapaPais == null){

				GameObject parentPais = CiudadesParent.transform.Find(pais.clave.ToUpper()).gameObject;

				//Crear Nodo Mapa
				currNodoMapaPais = NGUITools.AddChild(RaizCiudades, PrefabCiudad).GetComponent<NodoMapa>();

				//Coger poligono del mesh y asignarlo
				Transform meshNodoMapa = MapaMundi.transform.Find(""+pais.clave); 
				if(meshNodoMapa == null) Debug.Log("No encuentro el nodo de pais dentro de la malla del mapa [" +pais.clave+"]");
				GameObject polygon = meshNodoMapa.gameObject;
				currNodoMapaPais.SetPais(pais, parentPais, polygon, this, MaterialActivo, MaterialCompleto, MaterialIncompleto, MaterialBloqueado);

				//Asignar el enlace desde el nodo mapa del pais anterior
				if(prevNodoMapaPais != null){
					prevNodoMapaPais.SetSiguienteNodoDesdePais(currNodoMapaPais, true);
				}
				//Asignar el enlace desde el nodo mapa de la ultima ciudad anterior
				if(prevNodoMapaCiudad != null){
					prevNodoMapaCiudad.SetSiguienteNodoDesdeCiudad(currNodoMapaPais, true);
				}
			}

			//ignorar ciudades que no nos tocan aun
			if(pais.indice <= ciudadActual.pais.indice){

				//Ya no nos sirve de nada
				prevNodoMapaCiudad = null;

				//INTANCIAR CIUDADES
				foreach(DatosCiudadCarrera ciudad in pais.ciudades){

					//crear nodo mapa ciudad
					var currNodoMapaCiudad = RaizCiudades.transform.Find(ciudad.clave.ToUpper())?.GetComponent<NodoMapa>();
					if(currNodoMapaCiudad == null){

						GameObject goCiudad = CiudadesParent.transform.Find(ciudad.clave.ToUpper()).gameObject;
						currNodoMapaCiudad = NGUITools.AddChild(RaizCiudades, PrefabCiudad).GetComponent<NodoMapa>();
						currNodoMapaCiudad.SetCiudad(ciudad, goCiudad, this);

						//enlazar con el nodo anterior ya sea ciudad o pais del país actual
						if(prevNodoMapaCiudad != null){ 
							prevNodoMapaCiudad.SetSiguienteNodoDesdeCiudad(currNodoMapaCiudad, false); 
						}else if(prevNodoMapaPais != null){
							prevNodoMapaPais.SetSiguienteNodoDesdePais(currNodoMapaCiudad, false);
						}
					}

					//Ultima ciudad del pais actual
					prevNodoMapaCiudad = currNodoMapaCiudad;
				}
			}

			//ultimo pais del bucle actual
			prevNodoMapaPais = currNodoMapaPais;
		}

		//Si no nos han obligado a zoomear a nosotros que se les ha quitado las ganas ahora, a no ser que ya haya estado zoomeado o estuviese antes del refresco
		if(paisEnZoom == null){
			CentrarEnPais(ciudadActual.pais);
		}

		// This re-applies node states for the current zoom. A null argument gives the far view and
		// clears the saved zoom.
		ActivarPais(paisEnZoom);

		if(creado){
			List<GameObject> children = new List<GameObject>();
			foreach (Transform child in RaizCiudades.transform){
				children.Add(child.gameObject);
			}
			children.ForEach(child => child.GetComponent<NodoMapa>().ActualizarMesh(MaterialActivo, MaterialCompleto, MaterialIncompleto, MaterialBloqueado));
		}

		Debug.Log("Ciudades creadas en " +(Time.time-time));

		//tocar el fade
		Fade(1, 0, TiempoFade, true, true);
	}

	/// <summary>
	/// Comprueba que todas las ciudades y paises tengan un gameobject creado y si no es asi lo crea.
	/// </summary>
	private void CrearNodosMapa(){

		// Anchors are created for every country and city, including locked ones. They are named
		// with the upper-cased clave, which is what every lookup uses.
		foreach(DatosPaisCarrera pais in DatosJugador.Jugador.carrera.paises){
			//---PAIS---
			Transform nodoMapaPais = CiudadesParent.transform.Find(pais.clave.ToUpper());
			if(nodoMapaPais == null) {
				CrearNodoMapa(pais.coordenadas, pais.clave.ToUpper());
			}

			//---CIUDADES---
			if(pais.ciudades == null) continue;
			foreach(var ciudad in pais.ciudades){
				var nodoMapaCiudad = CiudadesParent.transform.Find(ciudad.clave.ToUpper());
				if(nodoMapaCiudad == null) {
					CrearNodoMapa(ciudad.coordenadas, ciudad.clave.ToUpper());
				}
			}
		}
	}

	/// <summary>
	/// Crea un nodo mapa en la posicion especifcada y de nombre especificado. retorna el go.
	/// </summary>
	/// <param name="coordenadas"></param>
	/// <param name="clave"></param>
	private GameObject CrearNodoMapa(Coordenada coordenadas, string clave){
		Vector3 posNodo = coordenadas.CoordenadasToPosition();
		GameObject go = new GameObject{
			transform = {parent = CiudadesParent.transform, localPosition = posNodo },
			name = clave.ToUpper()
		};

		return go;
	}

	/// <summary>
	/// Recalcula la ciudad actual basandose en la carrera actual.
	/// </summary>
	private void RecalcularCiudadActual(){
		ciudadActual = DatosJugador.Jugador.carrera.GetCiudadActual();
	}

	/// <summary>
	/// Centra en la posicion de la ciudad actual
	/// </summary>
	private void CentrarEnCiudadActual(){
		target3dPos = ciudadActual.coordenadas.CoordenadasToPosition();
		_scroll = new Vector2(0, 0);
	}

	/// <summary>
	/// Centra en un pais haciendo la media de la posicion de todas sus ciudades.
	/// </summary>
	private void CentrarEnPais(DatosPaisCarrera pais){

		//centrar en media de ciudades del pais
		Vector3 sum = Vector3.zero;
		int count = 0;
		foreach(var c in pais.ciudades){
			sum += c.coordenadas.CoordenadasToPosition();
			count ++;
		}
		// With no cities the sum stays zero and the map goes to the origin. Example: cities at
		// (0,0,0) and (4,0,2) give a target of (2,0,1).
		if(count != 0) sum *= 1f/count;

		//centrar
		target3dPos = sum;
		// The map is set directly rather than lerped, so it snaps.
		MapaMundi.transform.localPosition = target3dPos;

		//Quitar scroll para no pegar meteor al reseteo instantaneo
		_scroll = new Vector2();
	}

	public void OnDrag(Vector2 delta){
		_scroll = delta;
	}

	public override void Update(){
		base.Update();

		//CARGA INICIAL (Original de aqui)
		if(!cargaInicialRealizada){
			if(!DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones){
				cargaInicialRealizada = true;
				InicializarCiudadesYPaises();
				ConfigurarPanelDerechoFull();
			}else{
				return;
			}
		}

		//Quitar velocidad si se activa el zoom reciente
		if(Input.touchCount == 2) _scroll = Vector2.zero;

		//PINCH TO ZOOM
		if(Input.touchCount == 2){
			if(Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved){

				Touch fa = Input.GetTouch(0);
				Touch _2dos = Input.GetTouch(1);

				Vector3 touchDifAct = fa.position - _2dos.position;
				Vector3 touchDifAnt = (fa.position - fa.deltaPosition) - (_2dos.position - _2dos.deltaPosition);

				Vector2 normalh = UtilidadesGUI.GetCoordenadasNormalizadas(new Vector2(touchDifAct.x, touchDifAct.y));
				Vector2 normalh2 = UtilidadesGUI.GetCoordenadasNormalizadas(new Vector2(touchDifAnt.x, touchDifAnt.y));

				// This is the change in normalised finger spread per second. Example: a spread
				// going from 0.30 to 0.35 in 0.02 s gives 2.5, which is above 0.5 and zooms into
				// the current country. Speeds between -0.5 and 0.5 change nothing.
				float pinchSpeed = (normalh.magnitude - normalh2.magnitude) / fa.deltaTime;

				if(pinchSpeed < -minPinchSpeed){
					ActivarPais(null);
				}
				if(pinchSpeed > minPinchSpeed){
					ActivarPais(ciudadActual.pais);
				}
			}
		}

		//aumentar velocidad scroll si estamos zoomeados
		float velocidadScroll = paisEnZoom != null ? VelocidadScrollConZoom : VelocidadScrollSinZoom;

		//si hay algun touch sobre la pantalla
		if(_scroll != Vector2.zero){
			// Multiplying by deltaTime makes the pan distance independent of the frame rate.
			_tmp.Set(_scroll.x * velocidadScroll * Time.deltaTime, 0, _scroll.y * velocidadScroll * Time.deltaTime);
			//acumular velocidad
			target3dPos += _tmp;

			//limitar velocidad en caso de que estemos zoomeados en un pais
			var co = paisEnZoom != null ? LimitesZoom : Limites;
			// Clamps x to [-co.x, co.x] and z to [-co.y, co.y]; the y of the limits applies to z.
			target3dPos.x = Mathf.Min(Mathf.Max(target3dPos.x, -co.x), co.x);
			target3dPos.z = Mathf.Min(Mathf.Max(target3dPos.z, -co.y), co.y);
		}

		//acercarse al target
		_transMapaMundi.localPosition = Vector3.Lerp(_transMapaMundi.localPosition, target3dPos, 0.2f);

		//centrar la camara y acercar- alejarse
		if(paisEnZoom != null){
			_transCamMapaMundi.position = Vector3.Lerp(_transCamMapaMundi.position, AnclaCamaraCerca.position, 0.1f);
			_transCamMapaMundi.rotation = Quaternion.Lerp(_transCamMapaMundi.rotation, AnclaCamaraCerca.rotation, 0.1f);
		} else{
			_transCamMapaMundi.position = Vector3.Lerp(_transCamMapaMundi.position, AnclaCamaraLejos.position, 0.1f);
			_transCamMapaMundi.rotation = Quaternion.Lerp(_transCamMapaMundi.rotation, AnclaCamaraLejos.rotation, 0.1f);
		}

		//actualizar barra derecha
		ConfigurarPanelDerecho();
	}

	/// <summary>
	/// Calcula el fov optimo para ver todo el pais enteramente basandose en la posicion de todas sus ciudades.
	/// </summary>
	/// <returns>The F.o.v. pais.</returns>
	/// <param name="pais">Pais.</param>
	public float CalcularFOVPais(DatosPaisCarrera pais){
		// Returns the largest angle in degrees between the close camera's forward direction and
		// any city. City positions are taken relative to the country's coordinates. The result is
		// never below MinimoFOVCamara.
		Vector3 dir = AnclaCamaraCerca.TransformDirection(new Vector3(0, 0, 1));
		Vector3 countryPos = pais.coordenadas.CoordenadasToPosition();
		float resultMax = MinimoFOVCamara;

		foreach(DatosCiudadCarrera ciudad in pais.ciudades){
			Vector3 cityPos = ciudad.coordenadas.CoordenadasToPosition() - countryPos;

			Vector3 dirTociudad = cityPos - AnclaCamaraCerca.position;
			dirTociudad.Normalize();

			float dot = Vector3.Dot(dirTociudad, dir);
			// With unit vectors Acos gives 0 to 180 degrees. For example, a dot of 0.9 gives about
			// 25.8.
			float val = Mathf.Acos(dot) * Mathf.Rad2Deg;
			resultMax = Mathf.Max(resultMax, Mathf.Abs(val));
		}

		return resultMax;
	}

	/// <summary>
	/// Activa un pais y hace zoom sobre la camara y los nodos no activos
	/// </summary>
	/// <param name="pais"></param>
	public void ActivarPais(DatosPaisCarrera pais){
		ActivarPais(pais, true);
	}

	public void ActivarPais(DatosPaisCarrera pais, bool centrar){

		paisEnZoom = pais;

		//Guardar datos de zoom
		DatosJugador.Jugador.carrera._ultimoPaisZoom = pais;

		//acercar la camara al hecho de que estan todos los nodos de la ciudad en cuestion
		foreach (Transform child in RaizCiudades.transform){
			// Every child of RaizCiudades is expected to carry a NodoMapa.
			var nodoMapa = child.gameObject.GetComponent<NodoMapa>();
			if(paisEnZoom != null){
				nodoMapa.OnMaximizarPais(paisEnZoom);
			}else{
				nodoMapa.OnMinimizarPaises();
			}
		}

		//acercar camara
		if(paisEnZoom != null){
			//centrar pais
			if(centrar) CentrarEnPais(paisEnZoom);
			//calcular fov para que se vean todas sus ciudades
			CamaraMapamundi.GetComponent<Camera>().fieldOfView = CalcularFOVPais(paisEnZoom);

			//si ademas contiene la ciudad actual, centramos en ella
			bool contieneCiudadActual = paisEnZoom.ciudades.Exists(obj => {
				return ciudadActual != null && ciudadActual.idciudad == obj.idciudad;
			});
			// Centring on the current city replaces the country-average target set just above.
			if(contieneCiudadActual){
				CentrarEnCiudadActual();
			}

		}else{
			//Alejar
			CamaraMapamundi.GetComponent<Camera>().fieldOfView = MinimoFOVCamara;
		}

		//Actualizar titulo
		Titulo.text = paisEnZoom != null ? paisEnZoom.nombre.ToUpper() : string.Empty;
	}

	/// <summary>
	/// Oculta todos los nodos para poder ver las carreteras de la ciudad y su estadio.
	/// </summary>
	/// <param name="ciudad"></param>
	public void MaximizarCiudad(DatosCiudadCarrera ciudad){
		foreach (Transform child in RaizCiudades.transform){
			var nodoMapa = child.gameObject.GetComponent<NodoMapa>();
			nodoMapa.OnMaximizarCiudad(ciudad);
		}
	}

	/// <summary>
	/// Vuelve a mostrar los acitivos de la ciudad con respecto a una MaximizarCiudad previa
	/// </summary>
	public void MinimizarCiudad(){
		// Does nothing when zoomed out, because there is no country to restore.
		if(paisEnZoom == null) return;
		foreach (Transform child in RaizCiudades.transform){
			var nodoMapa = child.gameObject.GetComponent<NodoMapa>();
			nodoMapa.OnMaximizarPais(paisEnZoom);
		}
	}

	/// <summary>
	/// Completa todos los nodos que no sean de la ciudad actual. Aumenta la altura de la ciudad actual e inicia el circuito.
	/// </summary>
	public void ActivarCiudad(){
		var carrera = DatosJugador.Jugador.carrera;
		// Once today's round is resolved, a day reload is offered instead of entering the city.
		if(carrera.jornadaresuelta){
			ColaMensajes.EncolarMensajeRecargaDia(RealmenteDesbloqueoDiario);
		}else{
			StartCoroutine(ActivarCiudadRutina(ciudadActual));
		}
	}

	private void RealmenteDesbloqueoDiario(bool aceptado, bool recargaVideo){
		if(!aceptado) return;

		if(recargaVideo){
			// Clearing the flag makes Update wait for the new requests and rebuild the map and
			// panel.
			cargaInicialRealizada = false;
			ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("recarga_dia_carrera_exito"));
			DatosJugador.Jugador.carrera.SaltarDia();
		}else if(DatosJugador.Jugador.recursos.escudos < Config.Configuracion.costedesbloqueodiacarrera){
			// With too few shields a purchase is offered and no day is skipped.
			ColaMensajes.EncolarMensajeCompraEscudos();
		}else{
			cargaInicialRealizada = false;
			DatosJugador.SaltarDiaCarrera();
		}
	}

	private IEnumerator ActivarCiudadRutina(DatosCiudadCarrera ciudad){

		UtilidadesNGUI.PlayAllTweens(ElementosCarrera, false, true);
		// Fades to opaque and leaves the fader up so the map is covered during the state change.
		Fade(0, 1, TiempoFade, true, false);
		yield return new WaitForSeconds(TiempoFade);

		//Activar ese nodo
		foreach (Transform child in RaizCiudades.transform){
			var nodoMapa = child.gameObject.GetComponent<NodoMapa>();
			nodoMapa.OnActivarCiudad(ciudad);
		}
		//Cambio de estado desactivara la gui
		StateManager.Instance.currentState = "GUICiudad";
	}

	#endregion

	#region "GUI METHODS"

	public void ConfigurarPanelDerecho(){

		var carrera = DatosJugador.Jugador.carrera;
		TimeSpan ts = (carrera.tiempos.findia - DateTime.Now);
		// When the day's end has passed, the day is advanced, the panel is rebuilt and the
		// remaining time is recomputed.
		if(ts <= TimeSpan.Zero){
			//Cambiar dia
			carrera.CambiarDia();
			ConfigurarPanelDerechoFull();
			ts = (carrera.tiempos.findia - DateTime.Now);
		}
		// Days are not shown. Example: 1 day 2 h 5 min 9 s displays as "02:05:09".
		panelDerecho.lbTiempoRestante.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
	}

	public void ConfigurarPanelDerechoFull(){

		var carrera = DatosJugador.Jugador.carrera;
		// States are checked in priority order: round resolved (lock icon, no button text), match
		// due, then pending.
		if(carrera.jornadaresuelta){
			panelDerecho.spFondo.spriteName = "img-espera";
			panelDerecho.lbTituloRestante.text = I18N.GetString("carrera_esperajornada").ToUpper();
			panelDerecho.lbBoton.text = string.Empty;

			panelDerecho.spFondoRestante.color = panelDerecho.cGris;
			panelDerecho.spFondoBoton.color = panelDerecho.cAmarillo;

			NGUITools.SetActive(panelDerecho.spIconoBloqueado.gameObject, true);
		}else if(carrera.TocaPartido()){
			panelDerecho.spFondo.spriteName = "img-partido"; 
			panelDerecho.lbTituloRestante.text = I18N.GetString("carrera_partidojornada").ToUpper();
			panelDerecho.lbBoton.text = I18N.GetString("carrera_mapa_empezar_partido").ToUpper();

			panelDerecho.spFondoRestante.color = panelDerecho.cAmarillo;
			panelDerecho.spFondoBoton.color = panelDerecho.cAzul;

			NGUITools.SetActive(panelDerecho.spIconoBloqueado.gameObject, false);
		}else{
			panelDerecho.spFondo.spriteName = "img-pendiente";
			panelDerecho.lbTituloRestante.text = I18N.GetString("carrera_pendientejornada").ToUpper();
			panelDerecho.lbBoton.text = I18N.GetString("carrera_mapa_empezar").ToUpper();

			panelDerecho.spFondoRestante.color = panelDerecho.cAmarillo;
			panelDerecho.spFondoBoton.color = panelDerecho.cAzul;

			NGUITools.SetActive(panelDerecho.spIconoBloqueado.gameObject, false);
		}

	}

	#endregion

	#region "GUI CALLBACKS"

	public override void EndState() {
		base.EndState();
		NGUITools.SetActive(ElementosCarrera, false);
	}

	public void DebugPrintPosiciones(){
		string debugText = string.Empty;
		foreach (Transform child in RaizCiudades.transform){
			var nodoMapa = child.gameObject.GetComponent<NodoMapa>();
			debugText = debugText + nodoMapa.GetNombre() + "->";
			debugText = debugText + nodoMapa.GetCoordenadasNodoMapa() + "\n";
		}
		Debug.Log(debugText);
	}

	public void SeleccionarCiudadActual(){
		// centrar is false because the country-average snap would be immediately overridden by the
		// city target.
		ActivarPais(ciudadActual.pais, false);
		CentrarEnCiudadActual();
	}

	#endregion
}

public static class CoordenadasExtension {
	public static Vector3 CoordenadasToPosition(this Coordenada coord){
		// Maps 2D coordinates onto the ground plane. Example: (3,5) becomes (3,0,5).
		return new Vector3(coord.x, 0, coord.y); //x en x, y en z
	}
}

[Serializable]
public class WidgetsPanelDerechoCarrera {
	public GameObject goPanelDerecho;

	public UISprite spFondo;

	public UILabel lbTituloRestante;
	public UILabel lbTiempoRestante;
	public UISprite spFondoRestante;

	public UILabel lbBoton;
	public UISprite spFondoBoton;
	public UISprite spIconoBloqueado;

	public Color cAmarillo;
	public Color cGris;
	public Color cAzul;
}
