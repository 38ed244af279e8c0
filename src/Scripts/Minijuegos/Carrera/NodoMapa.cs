/*
 * Drives one marker on the race map, standing for either a city or a country depending on whether
 * SetCiudad or SetPais configured it; each of those sets its own data and clears the other. The
 * Set methods must run first, because the path builders, the state properties and the icon logic
 * read that data, the controller and the UnitHUD target they assign. SetSiguienteNodoDesdeCiudad
 * and SetSiguienteNodoDesdePais then build chains of SegmentoCamino children leading to the next
 * marker, which Update shows, hides and repositions each frame. The On... notifications change the
 * _maximizado and _oculto flags and re-run AsignarControles to swap the visible button. Country
 * meshes take a material and a colour from static palettes cycled across all instances.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NodoMapa : MonoBehaviour
{
    public GameObject btnMinimizado;
    public UISprite spIcono;
    public UILabel lbNombreIcono;
    public GameObject btnMaximizado;
    public UILabel lbNombre;    
    public UIFont fuentePaises;

    public UILabel lbTiempoRestantePartido;

    public GameObject goAmigo1;
    public UIRemoteTexture txAmigo1;
    public GameObject goAmigo2;
    public UIRemoteTexture txAmigo2;
    public UILabel lbMoreAmigos;
    public GameObject spFondoEscalableMasAmigos;
    public GameObject goMoreAmigos;

    /// <summary>
    /// Segments leading toward the next city and toward the next country; null until a
    /// SetSiguienteNodo method builds them, and the MostrarCaminos methods skip a null list.
    /// </summary>
    List<SegmentoCamino> segmentosCaminoCiudad;
    List<SegmentoCamino> segmentosCaminoPais;

    public GUICarrera Controlador;

    GameObject paisMesh;//Referencia a la geometria del continente a manejar
    private TweenPosition posiciones;
    public GameObject segmentoCiudadCaminoCarreraPrefab;
    public GameObject segmentoPaisCaminoCarreraPrefab;
    DatosCiudadCarrera ciudad;
    DatosPaisCarrera pais;

    /// <summary>
    /// Ring positions into the palettes below, static so every NodoMapa shares them: successive
    /// country meshes take the next colour in turn.
    /// </summary>
    private static int indiceColorIncompleto = 0;
    private static int indiceColorCompleto = 0;
    private static Color[] coloresIncompletos = new Color[]{   new Color(0.816f, 0.582f, 0.074f, 1),
        new Color(0.843f, 0.636f, 0.125f, 1),
        new Color(0.855f, 0.664f, 0.191f, 1),
        new Color(0.863f, 0.691f, 0.265f, 1),
        new Color(0.886f, 0.714f, 0.289f, 1)
        };
    private static Color[] coloresCompletos = new Color[]{   new Color(0.3f, 0.472f, 0.101f, 1),
        new Color(0.347f, 0.519f, 0.152f, 1),
        new Color(0.394f, 0.542f, 0.222f, 1),
        new Color(0.421f, 0.57f, 0.25f, 1),
        new Color(0.445f, 0.593f, 0.277f, 1)
        };

    /// <summary>
    /// Serializable so the bubble's widgets can be assigned as one grouped field;
    /// ConfigurarBocadillo fills them, using cRojo for the waiting state and cGris otherwise.
    /// </summary>
    [Serializable]
    public class WidgetsBocadillo{
        public UITexture texturaFondo;
        public UILabel lbPais;
        public UILabel lbDesc;
        public UILabel lbRestante;
        public Color cRojo;
        public Color cGris;
    }

    public WidgetsBocadillo widgetsBocadillo;


    /// <summary>
    /// Set only by the On... notifications; AsignarControles turns these flags into which button
    /// shows, and Update uses them to pick which paths are visible.
    /// </summary>
    bool _maximizado = false;

    bool _oculto = false;

    /// <summary>
    /// True when this node is the current one: a country matches the current city's country id, a
    /// city matches the current city id. Needs Controlador set.
    /// </summary>
    bool _activo
    {
        get { 
            if (pais != null)
                return pais.idpais == Controlador.ciudadActual.pais.idpais;

            return ciudad.idciudad == Controlador.ciudadActual.idciudad;                          
        }
    }

    /// <summary>
    /// A node is locked when its index lies past the current one, e.g. a country with indice 3
    /// while the current city's country has indice 2; a city compares against the current city's
    /// indice.
    /// </summary>
    bool _bloqueado
    {
        get
        {
            if (pais != null)
            {
                return pais.indice > Controlador.ciudadActual.pais.indice;                
            }
            return ciudad.indice > Controlador.ciudadActual.indice;
        }
    }

    float _derivaContinental = 0.0007f;

    //Editor
    public void SetCiudad(DatosCiudadCarrera _ciudad, GameObject nodo, GUICarrera controller)
    {
        //Establecemos controlador
        Controlador = controller;
        // The city role clears pais, which every other method checks to tell the two roles apart.
        ciudad = _ciudad;
        pais = null;
        gameObject.name = ciudad.clave.ToUpper();

        // Runs after ciudad and Controlador are set, since it reads both to pick the icon.
        AsignarControles();

        // Friend widgets start hidden and are switched on only for friends found in this city.
        NGUITools.SetActive(goAmigo1, false);
        NGUITools.SetActive(goAmigo2, false);
        NGUITools.SetActive(goMoreAmigos, false);
        Carrera carrera = _ciudad.pais.carrera;

        //Ponemos foto a los amigos si los hay
        if (carrera.amigos != null)
        {
            // Friends whose idciudad matches: the first two get photos, the next five get names in
            // the extra box, and any beyond seven are ignored.
            List<AmigoCarrera> amigosEnCiudad = carrera.amigos.FindAll(amigo=>amigo.idciudad == _ciudad.idciudad);            
            if (amigosEnCiudad != null)
            {          
                // Cleared before the name callbacks append to it.
                lbMoreAmigos.text = string.Empty;
                int i = 0;
                foreach (AmigoCarrera amigo in amigosEnCiudad)
                {
                    if (i == 0)
                    {
                        NGUITools.SetActive(goAmigo1, true);
                        UITexture t = txAmigo1.GetComponent<UITexture>();
                        // Swaps in a fresh copy of the material so this widget no longer shares
                        // the material object it started with.
                        t.material = new Material(t.material);
                        txAmigo1.LoadTextureSinVersionSinCache(amigo.GetProfileURL(), amigo.GetImageURL());
                    }
                    else if (i == 1)
                    {
                        NGUITools.SetActive(goAmigo2, true);
                        UITexture t = txAmigo2.GetComponent<UITexture>();
                        t.material = new Material(t.material);
                        txAmigo2.LoadTextureSinVersionSinCache(amigo.GetProfileURL(), amigo.GetImageURL());
                    }
                    else if (i < 7)// 5 máximo por ciudad, 2 anteriores
                    {
                        MonoSingleton<PRINOTRAFacebookManager>.Instance.GetFullName(
                                amigo.idfacebook,            
                                (nombre)=>
                                {
                                    if (!string.IsNullOrEmpty(nombre))
                                    {
                                        // Names are cut to 10 characters, and each one added grows
                                        // the background by 17 units in y so the box fits another
                                        // line; an empty name adds nothing.
                                        lbMoreAmigos.text += nombre.Substring(0, Mathf.Min(10, nombre.Length)) + "\n";
                                        spFondoEscalableMasAmigos.transform.localScale += new Vector3(0, 17, 0);
                                    }
                                }
							);

                        NGUITools.SetActive(goMoreAmigos, true);
                    }
                    i++;
                }                
            }
        }


        // UnitHUD follows this node's anchor; its target is later used as the origin of every path
        // segment, so this must run before SetSiguienteNodoDesdeCiudad.
        UnitHUD hud = gameObject.GetComponent<UnitHUD>();
        hud.target = nodo.transform;
    }

    //Editor
    public void SetPais(DatosPaisCarrera _pais, GameObject nodo, GameObject _paisMesh, GUICarrera controller,  Material mActivo, Material mCompleto, Material mIncompleto, Material mBloqueado)
    {
        //Establecemos controlador
        if(_paisMesh == null)
            Debug.Log("No se encontró el nodo de pais para el pais "+ _pais.clave);
        else
            paisMesh = _paisMesh;        

        Controlador = controller;
        ciudad=null;
        pais = _pais;

        gameObject.name = pais.clave.ToUpper();
        AsignarControles();

        NGUITools.SetActive(goAmigo1, false);
        NGUITools.SetActive(goAmigo2, false);
        NGUITools.SetActive(goMoreAmigos, false);

        UnitHUD hud = gameObject.GetComponent<UnitHUD>();
        hud.target = nodo.transform;        

        // Material choice needs pais and Controlador, both set above.
        ActualizarMesh(mActivo, mCompleto, mIncompleto, mBloqueado);

        posiciones = paisMesh.GetComponent<TweenPosition>();
        //Si no tiene el componente tween se le añade
        if (posiciones == null)
        {
            // A missing tween is added with a short bounce and left disabled, so it does not play
            // on its own when added.
            posiciones = paisMesh.AddComponent<TweenPosition>();
            posiciones.method = UITweener.Method.BounceIn;
            posiciones.duration = 0.3f;
            posiciones.delay = 0.2f;
            posiciones.enabled = false;
        }
    }

    /// <summary>
    /// Targets of the path chains; Update returns early while both are null.
    /// </summary>
    NodoMapa siguienteNodoPais;
    NodoMapa siguienteNodoCiudad;

    //Editor
    public void SetSiguienteNodoDesdeCiudad(NodoMapa _nodo, bool SiguienteEsPais)
    {
        // hudNodo.target, set by SetCiudad, anchors the origin of every segment.
        UnitHUD hudNodo = gameObject.GetComponent<UnitHUD>();
        //Reseteamos los caminos
        segmentosCaminoCiudad = new List<SegmentoCamino>();
        // A city node keeps only a city path list; any country list is dropped.
        segmentosCaminoPais = null;
        //Establecemos el nodo al que se dirige
        if (SiguienteEsPais)
        {
            siguienteNodoPais = _nodo;
        }
        else
        {
            siguienteNodoCiudad = _nodo;
        }
        //Tenemos en cuenta el segmento inicial y los de los caminos
        int numeroSegmentos = 1;
        // One leading segment plus one per waypoint: a camino of 2 waypoints gives 3 segments.
        numeroSegmentos += (ciudad.camino!=null)?ciudad.camino.Count:0;

        SegmentoCamino anterior = null;
        Coordenada coordenadasNodo = ciudad.coordenadas;

        for (int i = 0; i < numeroSegmentos; ++i)
        {
            //El nodo del nuevo segmento del camino es hijo del mapa
            GameObject nodoSegmento = NGUITools.AddChild(
                                gameObject,
                                (SiguienteEsPais) ? segmentoPaisCaminoCarreraPrefab : segmentoCiudadCaminoCarreraPrefab);
            nodoSegmento.name = "Segmento "+gameObject.name+" "+i;
            SegmentoCamino sc = nodoSegmento.GetComponent<SegmentoCamino> () ;
            //Añadimos el nuevo segmento
            segmentosCaminoCiudad.Add(sc);

            //Establecemos los valores de origen
            if (i != 0)
            {
                // Waypoint offsets are measured from the node: segment i starts at the node's
                // coordinates minus waypoint i-1, turned into a position, while segment 0 starts
                // at the anchor itself with a zero offset.
                Coordenada coordenadasOrigen = ciudad.camino[i - 1];
                coordenadasOrigen = coordenadasNodo - coordenadasOrigen;
                sc.SetReferenciasOrigen(hudNodo.target, coordenadasOrigen.CoordenadasToPosition());
            }
            else
            {
                sc.SetReferenciasOrigen(hudNodo.target, Vector3.zero);
            }

            //Establecemos los valores de destino
            if (anterior != null)
            {
                // Each segment ends where the next one starts, linking the chain.
                anterior.SetReferenciasDestino(sc. transform);
            }
                
            anterior = sc;

        }

        if (anterior != null)
        {
            // The last segment ends at the next node's transform and also receives this node's
            // transform.
            anterior.SetReferenciasDestino((SiguienteEsPais) ? siguienteNodoPais.transform : siguienteNodoCiudad.transform, transform);
        }
    }

    //Editor
    public void SetSiguienteNodoDesdePais(NodoMapa _nodo, bool SiguienteEsPais)
    {
        UnitHUD hudNodo = gameObject.GetComponent<UnitHUD>();
        //Reseteamos los caminos
        if (SiguienteEsPais)
        {
            // Only the list for the kind being built is replaced, so a country node can hold a
            // path to a country and a path to a city at once.
            segmentosCaminoPais= new List<SegmentoCamino>();
        }
        else
        {
            segmentosCaminoCiudad= new List<SegmentoCamino>();

        }
        //Establecemos el nodo al que se dirige
        if (SiguienteEsPais)
        {
            siguienteNodoPais = _nodo;
        }
        else
        {
            siguienteNodoCiudad = _nodo;
        }
        //Tenemos en cuenta el segmento inicial y los de los caminos
        int numeroSegmentos = 1;
        // Waypoints come from caminopais or caminociudad depending on the target kind; a null list
        // yields only the single leading segment.
        numeroSegmentos += (SiguienteEsPais)?((pais.caminopais != null) ?pais.caminopais.Count : 0):((pais.caminociudad != null) ?pais.caminociudad.Count : 0);

        SegmentoCamino anterior = null;
        Coordenada coordenadasNodo = pais.coordenadas;

        for (int i = 0; i < numeroSegmentos; ++i)
        {
            //El nodo del nuevo segmento del camino es hijo del mapa
            GameObject nodoSegmento = NGUITools.AddChild(
                gameObject,
                segmentoPaisCaminoCarreraPrefab);
            nodoSegmento.name = "Segmento"+((SiguienteEsPais)?"aPais":"aCiudad")+" "+gameObject.name+" "+i;
            SegmentoCamino sc = nodoSegmento.GetComponent<SegmentoCamino> () ;
            //Añadimos el nuevo segmento
            if (SiguienteEsPais)
            {
                segmentosCaminoPais.Add(sc);
            }
            else
            {
                segmentosCaminoCiudad.Add(sc);
            }

            //Establecemos los valores de origen
            if (i != 0)
            {
                // Same offset rule as the city builder, read from the list matching the target
                // kind.
                Coordenada coordenadasOrigen = (SiguienteEsPais)?pais.caminopais [i - 1]:pais.caminociudad [i - 1];
                coordenadasOrigen = coordenadasNodo - coordenadasOrigen;
                sc.SetReferenciasOrigen(hudNodo.target, coordenadasOrigen.CoordenadasToPosition());
            } 
            else
                sc.SetReferenciasOrigen(hudNodo.target, Vector3.zero);

            //Establecemos los valores de destino
            if (anterior != null)
                anterior.SetReferenciasDestino(sc. transform);

            anterior = sc;

        }

        if (anterior != null)
        {
            anterior.SetReferenciasDestino((SiguienteEsPais)?siguienteNodoPais.transform:siguienteNodoCiudad.transform, transform);
        }
    }

    /// <summary>
    /// Unity calls these when the object's renderers leave or enter every camera's view; disabling
    /// the component stops Update, so paths and the countdown stop refreshing while off screen.
    /// </summary>
    void OnBecameInvisible() {
        //Para no calcular cosas al pedo si no se está viendo
        this.enabled=false;
    }

    void OnBecameVisible() {        
        this.enabled=true;
    }

    void Update()
    {        
        // Nodes without a next node have no paths to manage, and this early return also skips the
        // countdown below.
        if(siguienteNodoPais==null && siguienteNodoCiudad==null)
            return;
        
        if (pais != null)
        {
            // City paths from a country show only when the next country is maximized, this node is
            // neither hidden nor maximized, and both targets exist; country paths show otherwise
            // when the next country is not hidden, so the two never show together.
            bool mostrarCaminosCidad = !_oculto && !_maximizado && siguienteNodoCiudad!=null && siguienteNodoPais!=null && siguienteNodoPais._maximizado;
            bool mostrarCaminosPais = !mostrarCaminosCidad && !_oculto && !_maximizado && siguienteNodoPais!=null && !siguienteNodoPais._oculto;

            // Visibility is applied before coordinates are refreshed, and only visible segments
            // are recomputed.
            MostrarCaminosCiudad(mostrarCaminosCidad);

            if (segmentosCaminoCiudad!=null && mostrarCaminosCidad)
            {
                foreach (SegmentoCamino sg in segmentosCaminoCiudad)
                {
                    sg.ActualizarCoordenadas();
                }
            }

            MostrarCaminosPais(mostrarCaminosPais);

            if (segmentosCaminoPais!=null && mostrarCaminosPais)
            {
                foreach (SegmentoCamino sg in segmentosCaminoPais)
                {
                    sg.ActualizarCoordenadas();
                }
            }
        }
        else
        {
            // A city node shows its path whenever it is not hidden, but refreshes the segments
            // every frame regardless.
            MostrarCaminosCiudad(!_oculto);
            foreach (SegmentoCamino sg in segmentosCaminoCiudad)
            {
                sg.ActualizarCoordenadas();
            }
        }


        // Only the current city shows the countdown to the end of the day.
        if(ciudad!=null && ciudad.IsActual())
        {
            Carrera c = DatosJugador.Jugador.carrera;

            TimeSpan timeLeft = c.tiempos.findia - DateTime.Now;

            // When the day has ended, the race moves to the next day, the bubble is refreshed for
            // the new state and the remaining time is recomputed against the new end.
            if(timeLeft <= TimeSpan.Zero)
            {
                c.CambiarDia();
                ConfigurarBocadillo();
                timeLeft = c.tiempos.findia - DateTime.Now;
            }

            // Hours is the 0-23 component, so whole days are dropped: 1 day 3:04:05 left shows
            // 03:04:05.
            lbTiempoRestantePartido.text = String.Format("{0:D2}:{1:D2}:{2:D2}",timeLeft.Hours,timeLeft.Minutes,timeLeft.Seconds);
        }
    }

    //Configurar nodo según lo que representa
    void AsignarControles()
    {
        // Icon priority: current node, then locked, then completed, otherwise in progress.
        if (ciudad != null)
        {            
            //Cambiamos el sprite según el estado
            spIcono.spriteName = (Controlador.ciudadActual.idciudad == ciudad.idciudad)?"mini-bocadillo-actual":(_bloqueado)?"mini-bocadillo-bloqueado":ciudad.IsCompletada()?"mini-bocadillo-completado":"mini-bocadillo-encurso";
            lbNombreIcono.text = ciudad.nombre;

            // Only the current city configures the bubble here.
            if (ciudad.IsActual())
            {
                ConfigurarBocadillo();
            }
        }
        else if (pais != null)
        {
            spIcono.spriteName = (Controlador.ciudadActual.pais.idpais == pais.idpais)?"mini-bocadillo-actual":(_bloqueado)?"mini-bocadillo-bloqueado":pais.IsCompletada()?"mini-bocadillo-completado":"mini-bocadillo-encurso";
            lbNombreIcono.text = pais.nombre.ToUpper();
            // Countries use an upper-case name and the country font; city labels keep their font.
            lbNombreIcono.font = fuentePaises;

        }

        // A hidden node shows neither button; otherwise the minimized or maximized button matches
        // _maximizado.
        NGUITools.SetActive(btnMinimizado, !_oculto && !_maximizado);
        NGUITools.SetActive(btnMaximizado, !_oculto && _maximizado);

    }

    /// <summary>
    /// Material follows the icon's priority: current, locked, completed, incomplete. Completed and
    /// incomplete meshes then take the next colour from their palette, while current and locked
    /// ones keep their material's colour. Does nothing without paisMesh.
    /// </summary>
    public void ActualizarMesh(Material mActivo, Material mCompleto, Material mIncompleto,Material mBloqueado)
    {
        if (paisMesh != null)
        {
            paisMesh.GetComponent<Renderer>().material = 
                (_activo)?mActivo:(_bloqueado)?mBloqueado:pais.IsCompletada()?mCompleto:mIncompleto          ; 
            
            if (!_activo && !_bloqueado && pais.IsCompletada())
            {
                SetNextColorCompleto();
            }
            if (!_activo && !_bloqueado && !pais.IsCompletada())
            {
                SetNextColorIncompleto();
            }
        }
    }

    public void Maximizar()
    {
        // Once all jobs are done, a city opens directly, even if locked.
        if(DatosJugador.Jugador.carrera.TrabajosCompletados() && ciudad!=null)
        {
                Controlador.MaximizarCiudad(ciudad);
                return;
        }
        // Otherwise a locked node ignores the click.
        if (_bloqueado)
            return;

        if (pais != null)
        {   
            Controlador.ActivarPais(pais);
        }

        if (ciudad != null)
        {   
            // On match day the click toggles: the current city opens if closed, an open city
            // closes, and any other city does nothing.
            if(DatosJugador.Jugador.carrera.TocaPartido())
            {
                if (!_maximizado && ciudad.IsActual())
                {
                    Controlador.MaximizarCiudad(ciudad);
                }
                else if(_maximizado)
                {
                    Controlador.MinimizarCiudad();
                }
            }
            else
            {
                // Without a match, a resolved day opens the city; otherwise OnRelizarTrabajo runs
                // on the first GUICiudad found.
                if(DatosJugador.Jugador.carrera.jornadaresuelta)
                {
                    Controlador.MaximizarCiudad(ciudad);
                }
                else
                {       
                    GUICiudad c = FindObjectOfType<GUICiudad>();
                    c.OnRelizarTrabajo();
                }

            }                
        }
    }

    public void OnMaximizarPais(DatosPaisCarrera _pais)
    {
        if (pais != null)
        {
            bool maxAnterior = _maximizado;
            // The chosen country is marked maximized but also hidden, and countries more than one
            // index past the current country are hidden: with current indice 2, indices 0 to 3
            // stay visible apart from the chosen one.
            _maximizado = _pais.idpais == pais.idpais;
            _oculto = _pais.idpais == pais.idpais || (pais.indice > Controlador.ciudadActual.pais.indice + 1);
        }
        

        if (ciudad != null)
        {
            // Cities show only when they belong to the maximized country, and none is maximized.
            _oculto = !(ciudad.pais.idpais == _pais.idpais);
            _maximizado = false;
        }

        AsignarControles();
    }

    public void OnMinimizarPaises()
    {
        if (pais != null)
        {
            bool maxAnterior = _maximizado;
            _maximizado = false;
            // Countries up to one index past the current country stay visible, and every city is
            // hidden.
            _oculto = (pais.indice > Controlador.ciudadActual.pais.indice + 1);
        }

        if (ciudad != null)
        {
            _oculto = true;
            _maximizado = false;
        }

        AsignarControles();
    }

    public void OnMaximizarCiudad(DatosCiudadCarrera _ciudad)
    {
        if (pais != null)
        {
            // The country holding the opened city is hidden along with countries far ahead; a
            // country's _maximizado is left as it was.
            _oculto = (_ciudad.pais.idpais == pais.idpais || (pais.indice > Controlador.ciudadActual.pais.indice + 1));
        }


        if (ciudad != null)
        {
            // Cities of the same country stay visible, and only the matching city is maximized.
            _oculto = !(ciudad.pais.idpais == _ciudad.pais.idpais);
            _maximizado = ciudad.idciudad==_ciudad.idciudad;
        }

        AsignarControles();
    }

    public void OnActivarCiudad(DatosCiudadCarrera ciudad)
    {
        // Hides this node whichever city is passed.
        _oculto = true;
        _maximizado = false;
        AsignarControles();
    }

    public void ActivarCiudad()
    {
        // Forwards to the controller only when SetCiudad or SetPais has set one.
        if(Controlador != null)
            Controlador.ActivarCiudad();
    }

    public void MostrarCaminosCiudad(bool mostrar)
    {
        if (segmentosCaminoCiudad!=null)
        {
            foreach (SegmentoCamino sg in segmentosCaminoCiudad)
            {                
                NGUITools.SetActive(sg.gameObject, mostrar);
            }
        }
    }

    public void MostrarCaminosPais(bool mostrar)
    {
        if (segmentosCaminoPais!=null)
        {
            foreach (SegmentoCamino sg in segmentosCaminoPais)
            {               
                NGUITools.SetActive(sg.gameObject, mostrar);
            }
        }
    }

    public Coordenada GetCoordenadasNodoMapa()
    {
        UnitHUD hud = gameObject.GetComponent<UnitHUD>();

        // Reads x and z of the anchor's local position; the height is discarded.
        return new Coordenada(hud.target.localPosition.x, hud.target.localPosition.z);
    }

    public string GetNombre()
    {
        return (pais != null) ? pais.nombre : ciudad.nombre;
    }



    private void SetNextColorCompleto()
    {
        // Post-increment then wrap: with five colours, the sixth completed country reuses the
        // first; the counter keeps running across all nodes and calls.
        paisMesh.GetComponent<Renderer>().material.color = coloresCompletos[indiceColorCompleto++];
        if (indiceColorCompleto >= coloresCompletos.Length)
            indiceColorCompleto = 0;
    }

    private void SetNextColorIncompleto()
    {
        // Same ring for incomplete countries, with its own counter.
        paisMesh.GetComponent<Renderer>().material.color = coloresIncompletos[indiceColorIncompleto++];
        if (indiceColorIncompleto >= coloresIncompletos.Length)
            indiceColorIncompleto = 0;
    }

    public void ConfigurarBocadillo(){
        Carrera c =DatosJugador.Jugador.carrera;

        // A country node leaves the bubble's name label unchanged.
        if(ciudad!=null && ciudad.nombre!=null){
            widgetsBocadillo.lbPais.text = ciudad.nombre.ToUpper();
        }

        // jornadaresuelta is checked before TocaPartido, so a resolved day shows the waiting state
        // even on match day; the remaining-time label is red only in that state.
        if(c.jornadaresuelta)
        {
            widgetsBocadillo.lbDesc.text = I18N.GetString("carrera_esperajornada").ToUpper();
            widgetsBocadillo.lbRestante.color = widgetsBocadillo.cRojo;
            // Background textures are loaded from Resources on every call.
            widgetsBocadillo.texturaFondo.mainTexture = Resources.Load<Texture2D>("Texturas/Carrera/btn_esperando");
        }
        else if(c.TocaPartido()){
            widgetsBocadillo.lbDesc.text = I18N.GetString("carrera_partidojornada").ToUpper();
            widgetsBocadillo.lbRestante.color = widgetsBocadillo.cGris;
            widgetsBocadillo.texturaFondo.mainTexture = Resources.Load<Texture2D>("Texturas/Carrera/btn_partido");
        }
        else
        {   
            widgetsBocadillo.lbDesc.text = I18N.GetString("carrera_pendientejornada").ToUpper(); 
            widgetsBocadillo.lbRestante.color = widgetsBocadillo.cGris;
            widgetsBocadillo.texturaFondo.mainTexture = Resources.Load<Texture2D>("Texturas/Carrera/btn_pendiente");
        }
    }

}
