using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Máquina de estados de la escena (una por escena). Los estados son GameObjects hijos con el nombre del estado
/// y un componente GameState (GUIEstadoBase en las pantallas). Solo el estado actual está activo.
/// También cambia de escena a través de la escena "LoadScene" y saca los mensajes pendientes (ColaMensajes)
/// a los paneles de pantalla completa.
/// </summary>
public class StateManager : MonoBehaviour
{
    /// <summary>
    /// Estado con el que empieza la escena si no se ha pedido otro (PlayerPrefs "StateManager_InitialState").
    /// </summary>
    public string EstadoInicial;

    static StateManager _instance;

    /// <summary>
    /// Null before any StateManager's Awake and after it is destroyed.
    /// </summary>
    public static StateManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Nombre de la escena cargada.
    /// </summary>
    public static string loadedLevelName
    {
        get { return Application.loadedLevelName; }
    }

    string _currentState;
    string _prevState;
    GameObject _objetoActual;
    bool _cargandoEscena;
    PanelesFullscreen _paneles;

    /// <summary>
    /// Estado actual. Al asignarlo se termina el estado anterior (EndState), se activa el objeto del nuevo
    /// y se empieza (BeginState).
    /// </summary>
    public string currentState
    {
        get { return _currentState; }
        set { CambiarEstado(value); }
    }

    /// <summary>
    /// Estado anterior al actual.
    /// </summary>
    public string prevState
    {
        get { return _prevState; }
    }

    void Awake()
    {
        // One per scene. The last manager to run Awake becomes Instance.
        _instance = this;
        _cargandoEscena = false;

        // Todos los estados empiezan apagados: solo se enciende el actual
        foreach (GameState estado in GetComponentsInChildren<GameState>(true))
        {
            // Only direct children that are states are switched off. Deeper states are left as
            // they are.
            if (estado.transform.parent == transform && estado.gameObject.activeSelf)
            {
                estado.gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {
        // The requested state is consumed at once, so it never leaks into a later scene load.
        string inicial = PlayerPrefs.GetString("StateManager_InitialState", string.Empty);
        PlayerPrefs.DeleteKey("StateManager_InitialState");

        if (string.IsNullOrEmpty(inicial) || GetStateObject(inicial) == null)
        {
            inicial = EstadoInicial;
        }
        // Fallback order: the requested state, then EstadoInicial, then the first child state in
        // hierarchy order.
        if (string.IsNullOrEmpty(inicial) || GetStateObject(inicial) == null)
        {
            // Sin estado inicial configurado: el primer estado hijo
            foreach (Transform hijo in transform)
            {
                if (hijo.GetComponent<GameState>() != null)
                {
                    inicial = hijo.name;
                    break;
                }
            }
        }
        if (!string.IsNullOrEmpty(inicial))
        {
            currentState = inicial;
        }
    }

    void Update()
    {
        // Tecla atrás de Android
        if (Input.GetKeyDown(KeyCode.Escape) && _objetoActual != null)
        {
            GameState estado = _objetoActual.GetComponent<GameState>();
            if (estado != null)
            {
                estado.OnEscape();
            }
        }

        // Runs every frame, whatever the current state is.
        MostrarMensajesPendientes();
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            // Cleared only if it still points here, so a newer scene's manager is never wiped.
            _instance = null;
        }
    }

    /// <summary>
    /// Si no se está mostrando ningún mensaje, muestra el siguiente de la cola de mensajes; sin ninguno
    /// pendiente, el siguiente de la cola de misiones (la ficha de una misión tocada en GUIMisiones, la
    /// bienvenida de GUILigas...).
    /// </summary>
    void MostrarMensajesPendientes()
    {
        if (_paneles == null)
        {
            _paneles = BuscarPanelesFullscreen();
        }
        // Only one message is shown at a time. The general queue always goes before the missions
        // queue.
        if (_paneles != null && !_paneles.IsMostrandoMensaje() && ColaMensajes.TieneMensajesPendientes())
        {
            _paneles.MostrarMensaje(ColaMensajes.GetSiguienteError());
        }
        else if (_paneles != null && !_paneles.IsMostrandoMensaje() && ColaMensajes.TieneMensajesPendientesMisiones())
        {
            _paneles.MostrarMensaje(ColaMensajes.GetSiguienteErrorMisiones());
        }
    }

    void CambiarEstado(string nuevo)
    {
        // An empty name is ignored and the current state stays as it is.
        if (string.IsNullOrEmpty(nuevo))
        {
            return;
        }
        GameObject objetoNuevo = GetStateObject(nuevo);
        if (objetoNuevo == null)
        {
            PRINOTRADebug.LogError("StateManager: no existe el estado '" + nuevo + "' en la escena " + loadedLevelName);
            return;
        }

        if (_objetoActual != null)
        {
            // EndState runs even when re-entering the same state. That object stays active, then
            // gets BeginState again.
            foreach (GameState estado in _objetoActual.GetComponents<GameState>())
            {
                estado.EndState();
            }
            if (_objetoActual != objetoNuevo)
            {
                _objetoActual.SetActive(false);
            }
        }

        // prevState changes only on a successful switch. Re-entering the current state makes
        // prevState equal to it.
        _prevState = _currentState;
        _currentState = nuevo;
        _objetoActual = objetoNuevo;

        // The object is active before BeginState, as GameState.BeginState expects.
        if (!objetoNuevo.activeSelf)
        {
            objetoNuevo.SetActive(true);
        }
        foreach (GameState estado in objetoNuevo.GetComponents<GameState>())
        {
            estado.BeginState();
        }
    }

    /// <summary>
    /// Componente de un estado de la escena, sea o no el actual (los estados se consultan unos a otros:
    /// GUIFirmaContrato lee lo elegido en GUICreadorPersonajes, GUISeleccionarEquipo la liga de GUISeleccionarLiga...).
    /// </summary>
    public new T GetComponentInChildren<T>()
    {
        // Sólo los estados se buscan también inactivos; cualquier otro componente, como siempre (sólo activos)
        return base.GetComponentInChildren<T>(typeof(GameState).IsAssignableFrom(typeof(T)));
    }

    /// <summary>
    /// Objeto del estado con ese nombre (hijo del StateManager), o null.
    /// </summary>
    public GameObject GetStateObject(string state)
    {
        // Only direct children carrying a GameState count. An object that merely shares the name
        // gives null.
        if (string.IsNullOrEmpty(state))
        {
            return null;
        }
        Transform hijo = transform.Find(state);
        if (hijo != null && hijo.GetComponent<GameState>() != null)
        {
            return hijo.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Cambia de escena pasando por la escena de carga "LoadScene". Si ya hay un cambio de escena en marcha no hace nada.
    /// </summary>
    public void LoadLevel(string scene)
    {
        // The flag is reset only in Awake, so it stays set until the next scene's manager starts.
        if (_cargandoEscena)
        {
            PRINOTRADebug.LogWarning("StateManager: ya se está cargando una escena, se ignora " + scene);
            return;
        }
        LoadLevelForced(scene);
    }

    /// <summary>
    /// Cambia de escena pasando por la escena de carga aunque ya haya otro cambio en marcha.
    /// </summary>
    public void LoadLevelForced(string scene)
    {
        if (string.IsNullOrEmpty(scene))
        {
            PRINOTRADebug.LogError("StateManager: LoadLevel sin escena");
            return;
        }
        _cargandoEscena = true;

        // Si la escena tiene el estado de carga (LoadScene), se entra en él; si no, se hace lo mismo aquí
        GameObject objetoCarga = GetStateObject("LoadScene");
        LoadScene estadoCarga = objetoCarga != null ? objetoCarga.GetComponent<LoadScene>() : null;
        if (estadoCarga != null)
        {
            // Handing over to the LoadScene state runs the normal EndState/BeginState switch,
            // which is why it returns early.
            estadoCarga.Scene = scene;
            currentState = "LoadScene";
            return;
        }

        // Without that state, the current state is ended but not deactivated, since the scene is
        // about to unload.
        if (_objetoActual != null)
        {
            foreach (GameState estado in _objetoActual.GetComponents<GameState>())
            {
                estado.EndState();
            }
            _objetoActual = null;
        }
        // Pending image downloads are dropped so they do not finish into a scene being unloaded.
        ImageManager.Instance.CancelAllRequests();
        // The LoadScene scene reads these keys to know where the player came from and where to go.
        PlayerPrefs.SetString("LoadScene_Prev", loadedLevelName);
        PlayerPrefs.SetString("LoadScene_Next", scene);
        Application.LoadLevel("LoadScene");
    }

    /// <summary>
    /// Paneles de pantalla completa de la escena: el objeto con tag "Root FullScreen".
    /// </summary>
    public static PanelesFullscreen BuscarPanelesFullscreen()
    {
        GameObject raiz = GameObject.FindGameObjectWithTag("Root FullScreen");
        if (raiz != null)
        {
            PanelesFullscreen paneles = raiz.GetComponent<PanelesFullscreen>();
            if (paneles != null)
            {
                return paneles;
            }
        }
        // Used when the tag is missing or the tagged object lacks the component. It only finds
        // active objects and can return null.
        return FindObjectOfType<PanelesFullscreen>();
    }
}
