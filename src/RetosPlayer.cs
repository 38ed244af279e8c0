/*
 * Clase para poblar los prefabs de escenas que se instancian en tiempo de ejecución.
 * En cada escena hay jugadores, la cámara, el balón y otros objetos como las sombras.
 * Este script se encarga de instanciarlos, de pillar la pose correcta de cada jugador
 * y de colocar la escena en el ancla indicada.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Builds, in Awake, a catalog of scene prefabs grouped by category, taken from names like
/// "categoria-escena", and a lookup of player prefabs by lowercased name. LoadEscena first clears
/// the current scene, sending pooled characters, Jugador, Oponente and the camera back under
/// RootNode. It then instantiates the chosen scene under an anchor transform, optionally turned 180
/// degrees. PoblarEscena reads each child node's name as "modelo-variant@pose" and places Jugador
/// or Oponente there, records camera points, spawns balls or takes characters from a fixed pool.
/// Finally a random camera point is picked and "Play" is sent to the scene. The scene, its camera
/// list, its balls and the pool are shared between these steps, so Awake must run before any other
/// call.
/// </summary>
public class RetosPlayer : MonoBehaviour
{
    /// <summary>
    /// Each prefab's name is split by GetEscenaReto into category and scene, both lowercased.
    /// Within a category, only the first prefab with a given scene name is kept.
    /// </summary>
    public GameObject[] PrefabsEscena;
    /// <summary>
    /// Indexed by lowercased name in Awake, where Dictionary.Add throws if two prefabs share a name
    /// once lowercased.
    /// </summary>
    public GameObject[] PrefabsJugadores;
    /// <summary>
    /// Persistent character that is moved into a scene's "jugador" slot, or its "oponente" slot
    /// when es_rival is set. It is parked under RootNode again when the scene is cleared.
    /// </summary>
    public Transform Jugador;
    public Transform Oponente;
    public GameObject PrefabBalon;
    public GameObject PrefabSombraJugador;
    public GameObject PrefabSombraBalon;
    /// <summary>
    /// This is the shadow that AcoplarSombraAHueso instantiates, both for pooled characters and for
    /// Jugador and Oponente.
    /// </summary>
    public GameObject PrefabSombraJugadorDinamica;
    public bool UsarEquipoOficial;

    public Transform Camara;

    /// <summary>
    /// Parking parent for pooled characters, Jugador, Oponente and the camera between scenes, so
    /// destroying a scene does not take them with it.
    /// </summary>
    public Transform RootNode;

    //Anclas de escenas de retos
    public Transform CentroCampoJuego;
    public Transform BandaDerecha;
    public Transform BandaIzquierda;
    public Transform AreaLocal;
    public Transform AreaLocalDerecha;
    public Transform AreaLocalIzquierda;
    public Transform AreaVisit;
    public Transform AreaVisitDerecha;
    public Transform AreaVisitIzquierda;


    /// <summary>
    /// Set once the dynamic shadow has been attached to Jugador, so loading more scenes does not
    /// stack extra shadows on the same persistent object.
    /// </summary>
    bool _sombraAJugador;
    bool _sombraAOponente;
    GameObject _escenaActual;
    /// <summary>
    /// Balls instantiated for the current scene. They are destroyed and the list is emptied on
    /// every clear.
    /// </summary>
    List<GameObject> _balones;
    /// <summary>
    /// Keys must be lowercase model names to match, because GetFromPool looks overrides up with
    /// names derived from lowercased node names.
    /// </summary>
    Dictionary<string, Texture2D> _textureOverride;
    /// <summary>
    /// Cache of the materials built from texture overrides, one per model name.
    /// </summary>
    Dictionary<string, Material> _materialOverride;



    public GameObject EscenaActual
    {
        get
        {
            return _escenaActual;
        }
    }

    /// <summary>
    /// Replaces any texture already stored under the same key. Call this only after Awake, which
    /// creates the dictionary.
    /// </summary>
    public void SetTextureOverride(string prefab, Texture2D tex)
    {
        if (_textureOverride.ContainsKey(prefab))
        {
            _textureOverride.Remove(prefab);
        }
        _textureOverride.Add(prefab, tex);
    }

    /// <summary>
    /// Returns null when no texture is stored for the key.
    /// </summary>
    public Texture2D GetTextureOverride(string prefab)
    {
        if (_textureOverride == null)
        {
            _textureOverride = new Dictionary<string, Texture2D>();
        }
        Texture2D tex = null;

        _textureOverride.TryGetValue(prefab, out tex);
        return tex;

    }

    /// <summary>
    /// Returns the cached material if one exists. Otherwise it builds an "Unlit/Texture" material,
    /// but only when the name is a known player prefab and a texture override exists, and caches
    /// it. In every other case it returns null and caches nothing, so a later call tries again.
    /// </summary>
    public Material GetMaterialOverride(string prefab)
    {
        Material m = null;
        if (!_materialOverride.TryGetValue(prefab, out m))
        {
            GameObject go = null;
            if (_diccionarioJugadores.TryGetValue(prefab, out go))
            {
                Texture2D tex = GetTextureOverride(prefab);
                if (tex != null)
                {
                    m = new Material(Shader.Find("Unlit/Texture"));
                    m.name = "material_" + prefab;
                    m.mainTexture = tex;
                    _materialOverride.Add(prefab, m);
                    return m;
                }
                
                
            }
        }
        return m;
    }

    /// <summary>
    /// One catalog per category, mapping lowercased scene names to scene prefabs.
    /// </summary>
    public class CatalogoEscenas
    {
        public Dictionary<string, GameObject> escenas;
        //Cada categoria tiene un diccionario
        public CatalogoEscenas()
        {
            escenas = new Dictionary<string, GameObject>();
        }
    }

    public class EscenaReto
    {
        public string categoria;
        public string escena;
    }

    Dictionary<string, CatalogoEscenas> _categoriasEscena;

    /// <summary>
    /// Lowercases the name and splits it on '-'. For example, "Ataque-Gol1" gives categoria
    /// "ataque" and escena "gol1", and "a-b-c" gives "a" and "b". A name without '-' becomes the
    /// scene, with an empty string as its category.
    /// </summary>
    public EscenaReto GetEscenaReto(string nombre)
    {
        EscenaReto res = new EscenaReto();
        string[] st = nombre.ToLower().Split('-');
        if (st.Length > 1)
        {
            res.escena = st[1];
            res.categoria = st[0];
        }
        else
        {
            res.escena = st[0];
            res.categoria = string.Empty;
        }
        return res;
    }

    /// <summary>
    /// GetAnclaRandom casts integers to this enum, so each value's position matters. TOTAL_ANCLAS
    /// only counts the anchors, and GetAncla returns null for it.
    /// </summary>
    public enum AnclasJugada
    {
        //En orden de lectura: arriba izquierda, arriba, arriba derecha, izquierda, centro, derecha, abajo izquierda, abajo, abajo derecha
        LOCAL_DERECHA,
        LOCAL,
        LOCAL_IZQUIERDA,
        DERECHA,
        CENTRO,
        IZQUIERDA,
        VISIT_DERECHA,
        VISIT,
        VISIT_IZQUIERDA,
        TOTAL_ANCLAS
    };

    private class EntradaPrefab
    {
        public string modelo;
        public string pose;
        public string variant;
    }

    /// <summary>
    /// Example: "Low2-B@Correr" is lowercased and split on '@' into "low2-b" and "correr". The
    /// first part is then split on '-', giving modelo "low2", variant "b" and pose "correr".
    /// Missing parts become empty strings, and only the segment between the first and second '@' is
    /// kept as the pose.
    /// </summary>
    private EntradaPrefab GetEntradaPrefab(string nombre)
    {
        EntradaPrefab entrada = new EntradaPrefab();
        string[] subs_prefab = nombre.ToLower().Split('@');
        string[] modelopose_variant = subs_prefab[0].Split('-');


        entrada.modelo = modelopose_variant[0];
        entrada.pose = subs_prefab.Length > 1 ? subs_prefab[1] : string.Empty;
        entrada.variant = modelopose_variant.Length > 1 ? modelopose_variant[1] : string.Empty;

        return entrada;
    }


    /// <summary>
    /// Returns null when either the category or the scene is missing. Keys are compared as given,
    /// and LoadEscena lowercases them first.
    /// </summary>
    private GameObject GetPrefabEscena(string categoria, string escena)
    {
        CatalogoEscenas catEscenas = null;

        if (_categoriasEscena.TryGetValue(categoria, out catEscenas))
        {
            GameObject objEscena = null;
            if (catEscenas.escenas.TryGetValue(escena, out objEscena))
            {
                return objEscena;
            }
        }
        return null;
    }

    /// <summary>
    /// Null entries are skipped, and a category is created together with its first scene, so no
    /// category in the catalog is ever empty. A duplicate scene name logs a warning and keeps the
    /// earlier prefab.
    /// </summary>
    void AnyadirEscenaCatalogo(GameObject obj)
    {
        if (obj != null)
        {
            EscenaReto escena = GetEscenaReto(obj.name);
            CatalogoEscenas categoria = null;
            if (!_categoriasEscena.TryGetValue(escena.categoria, out categoria))
            {
                categoria = new CatalogoEscenas();
                _categoriasEscena.Add(escena.categoria, categoria);
            }
            if (!categoria.escenas.ContainsKey(escena.escena))
            {
                categoria.escenas.Add(escena.escena, obj);
            }
            else
            {
                PRINOTRADebug.LogWarning("AnyadirEscenaCatalogo: Escena ya existe "+escena.escena);
            }
        }
    }

    /// <summary>
    /// Searches the character and all its child transforms for a transform named nombrehueso and
    /// attaches PrefabSombraJugadorDinamica to the first match. If none is found, the shadow goes
    /// on the character's root. A null character gets nothing.
    /// </summary>
    void AcoplarSombraAHueso(GameObject sombra, GameObject personaje, string nombrehueso)
    {
        if (personaje != null)
        {
            foreach (Transform t in personaje.gameObject.GetComponentsInChildren<Transform>())
            {
                if (t.name == nombrehueso)
                {
                    AcoplarSombra(PrefabSombraJugadorDinamica, t.gameObject);
                    return;
                }
            }
            AcoplarSombra(PrefabSombraJugadorDinamica, personaje);
        }
    }

    /// <summary>
    /// Creates every collection that the public methods use, so no load, lookup or override call
    /// can come before this.
    /// </summary>
    void Awake()
    {
        _textureOverride = new Dictionary<string, Texture2D>();
        _materialOverride = new Dictionary<string, Material>();
        _camarasEscenaActual = new List<EntradaCamara>();
        _categoriasEscena = new Dictionary<string, CatalogoEscenas>();
        _diccionarioJugadores = new Dictionary<string, GameObject>();
        _balones = new List<GameObject>();

        for (int i = 0; i < PrefabsJugadores.Length; ++i)
        {
            GameObject jug = PrefabsJugadores[i];
            _diccionarioJugadores.Add(jug.name.ToLower(), jug);
        }

        for (int i = 0; i < PrefabsEscena.Length; ++i)
        {
            AnyadirEscenaCatalogo(PrefabsEscena[i]);
        }
    }

    Dictionary<string, GameObject> _diccionarioJugadores;
    /// <summary>
    /// Used for a camera node whose pose part is not a number.
    /// </summary>
    public float DefaultCameraFOV = 45f;
    /// <summary>
    /// Passed as the animation speed multiplier by the LoadEscenaRandom overloads, so a value of 1
    /// plays the animations at normal speed.
    /// </summary>
    public float DefaultAnimDuration = 1f;

    GameObject GetPrefabJugador(string jugador)
    {
        GameObject go = null;

        _diccionarioJugadores.TryGetValue(jugador.ToLower(), out go);

        return go;
    }



    /// <summary>
    /// Characters and the camera must be detached before DestroyImmediate, or they would be
    /// destroyed along with the scene. After destruction, Unity's overloaded == makes _escenaActual
    /// compare equal to null, so a second call does nothing.
    /// </summary>
    public void LimpiarEscenaActual()
    {
        if (_escenaActual != null)
        {
            DesacoplarPersonajesYCamara();
            _camarasEscenaActual.Clear();
            DestroyImmediate(_escenaActual);
        }
    }

    /// <summary>
    /// An anchor whose field is unassigned, or TOTAL_ANCLAS, yields null.
    /// </summary>
    Transform GetAncla(AnclasJugada ancla)
    {
        switch (ancla)
        {
            case AnclasJugada.CENTRO:
                return CentroCampoJuego;
            case AnclasJugada.DERECHA:
                return BandaDerecha;
            case AnclasJugada.IZQUIERDA:
                return BandaIzquierda;
            case AnclasJugada.LOCAL:
                return AreaLocal;
            case AnclasJugada.LOCAL_DERECHA:
                return AreaLocalDerecha;
            case AnclasJugada.LOCAL_IZQUIERDA:
                return AreaLocalIzquierda;
            case AnclasJugada.VISIT:
                return AreaVisit;
            case AnclasJugada.VISIT_DERECHA:
                return AreaVisitDerecha;
            case AnclasJugada.VISIT_IZQUIERDA:
                return AreaVisitIzquierda;
        }
        return null;
    }

    /// <summary>
    /// The previous scene is cleared before the anchor and prefab are checked, so a failed load
    /// still leaves no scene on the field. Category and scene names are lowercased to match the
    /// catalog keys.
    /// </summary>
    public void LoadEscena(string categoria, string nombreEscena, AnclasJugada ancla, bool es_rival, bool invertir, float speedup, bool randomStart = false)
    {
        LimpiarEscenaActual();
        GameObject prefabEscena = GetPrefabEscena(categoria.ToLower(), nombreEscena.ToLower());
        Transform tr = GetAncla(ancla);
       
        // Fraction of each clip's length to start at. When randomStart is set it is a random value
        // in [0, 1], and the clips loop so they keep playing after starting partway through.
        float start = 0;
        if (randomStart)
        {
            start = UnityEngine.Random.Range(0f, 1f);
        }

        if (tr == null)
        {
            Debug.LogWarning("LoadEscena: No pude encontrar Transform para el ancla " + ancla);
            return;
        }

        if (prefabEscena != null)
        {
            _escenaActual = Instantiate(prefabEscena);
            if ((_escenaActual.GetComponent<Animation>() != null))
            {
                AnimationClip clip = _escenaActual.GetComponent<Animation>().clip;

                if (clip != null)
                {
                    if (randomStart)
                    {
                        clip.wrapMode = WrapMode.Loop;
                    }
                    else
                    {
                        clip.wrapMode = WrapMode.Once;
                    }
                    
                    // Example: a 4-second clip with start 0.25 begins at 1 second and plays at
                    // speedup times normal speed.
                    foreach (AnimationState state in _escenaActual.GetComponent<Animation>())
                    {
                        state.speed = speedup;
                        state.time = state.length * start;
                    }

                }
            }

            _escenaActual.transform.parent = tr;
            // Keeps the prefab's own height and centres it on the anchor in x and z.
            _escenaActual.transform.localPosition = new Vector3(0, prefabEscena.transform.localPosition.y, 0);
            // invertir turns the whole scene half a turn around Y, facing it the other way across
            // the anchor.
            _escenaActual.transform.localRotation = Quaternion.Euler(new Vector3(0, invertir ? 180 : 0, 0));
            _escenaActual.transform.localScale = Vector3.one;
            // Must run before the camera is chosen, because it fills _camarasEscenaActual. With no
            // camera nodes, Random.Range(0, 0) returns 0, which CambiarCamara rejects, so the
            // camera stays where it is.
            PoblarEscena(_escenaActual, es_rival, invertir, speedup, start);
            CambiarCamara(UnityEngine.Random.Range(0, _camarasEscenaActual.Count));
            // Any component on the scene root with a Play method receives the speed, and none is
            // required.
            _escenaActual.SendMessage("Play", speedup, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            Debug.LogWarning("LoadEscena: No pude encontrar escena Actual " + nombreEscena);
        }
    }

    /// <summary>
    /// Keys are compared as passed, without lowercasing, while the catalog keys are lowercase.
    /// </summary>
    public bool ExisteEscena(string cat, string escena)
    {
        if (_categoriasEscena.ContainsKey(cat))
        {
            return (_categoriasEscena[cat].escenas.ContainsKey(escena));
        }
        return false;
    }

    /// <summary>
    /// Looks the category up as passed, so a name in a different case does nothing. The scene plays
    /// as local, not inverted, from its start and at DefaultAnimDuration speed.
    /// </summary>
    public void LoadEscenaRandom(string categoria, AnclasJugada ancla)
    {


        CatalogoEscenas catEscenas = null;

        if (_categoriasEscena.TryGetValue(categoria, out catEscenas))
        {
            List<string> keys = new List<string>(catEscenas.escenas.Keys);
            var randomKey = keys[UnityEngine.Random.Range(0, keys.Count)];
            LoadEscena(categoria, randomKey, ancla, false, false, DefaultAnimDuration, false);
        }
    }

    /// <summary>
    /// Same as the overload above, but forwards es_rival and invertir.
    /// </summary>
    public void LoadEscenaRandom(string categoria, AnclasJugada ancla, bool es_rival, bool invertir, float SegundosEscena)
    {


        CatalogoEscenas catEscenas = null;

        if (_categoriasEscena.TryGetValue(categoria, out catEscenas))
        {
            List<string> keys = new List<string>(catEscenas.escenas.Keys);
            var randomKey = keys[UnityEngine.Random.Range(0, keys.Count)];
            LoadEscena(categoria, randomKey, ancla, es_rival, invertir, DefaultAnimDuration, false);
        }
    }

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so the result is one of the nine anchors
	/// and never TOTAL_ANCLAS.
	/// </summary>
	public AnclasJugada GetAnclaRandom()
	{
		return (AnclasJugada)UnityEngine.Random.Range(0,(int)AnclasJugada.TOTAL_ANCLAS);
	}

    /// <summary>
    /// Needs at least one registered scene, since an empty key list cannot be indexed.
    /// </summary>
    public void LoadEscenaRandom(AnclasJugada ancla)
    {
        List<string> keys = new List<string>(_categoriasEscena.Keys);
        var randomKey = keys[UnityEngine.Random.Range(0, keys.Count)];

        LoadEscenaRandom(randomKey, ancla);

    }

    /// <summary>
    /// Pairs an instance with the hash of the model name it was created from.
    /// </summary>
    struct PoolEntry
    {
        public int hashcode;
        public GameObject obj;
    }
    /// <summary>
    /// Fixed at 100 slots, filled front to back and never emptied, so the first empty slot marks
    /// the end of the used entries.
    /// </summary>
    PoolEntry[] _prefabPool = new PoolEntry[100];

    /// <summary>
    /// Reuses the first inactive instance whose name hash matches. Otherwise, at the first empty
    /// slot, it instantiates the player prefab, attaches a shadow at "Bip001", applies any material
    /// override and stores the result. It returns null when the name matches no player prefab or
    /// every used slot is taken, for example, when a scene has more copies of "low" than there are
    /// inactive "low" instances and the pool is full.
    /// </summary>
    GameObject GetFromPool(string name)
    {
        GameObject res = null;
        int hash = name.GetHashCode();
        for (int i = 0; i < _prefabPool.Length; ++i)
        {
            if (_prefabPool[i].obj != null)
            {
                res = _prefabPool[i].obj;

                if (_prefabPool[i].hashcode == hash)
                {
                    if (!res.activeInHierarchy)
                    {
                        res.SetActive(true);
                        return res;
                    }
                }
            }
            else
            {
                // The prefab name is lowercased here, so the lookup works whatever the case of the
                // name.
                GameObject prefab = GetPrefabJugador(name);

                if (prefab != null)
                {
                    res = Instantiate(prefab);
                    AcoplarSombraAHueso(PrefabSombraJugador, res, "Bip001");
                    _prefabPool[i].hashcode = hash;
                    _prefabPool[i].obj = res;
                    res.SetActive(true);

                    Material m = GetMaterialOverride(name);
                    if (m != null)
                    {
                        // Prefers a skinned mesh renderer, and otherwise falls back to any
                        // renderer. Only the first one found gets the material.
                        Renderer renderer = res.GetComponentInChildren<SkinnedMeshRenderer>();

                        if (renderer == null)
                        {
                            renderer = res.GetComponentInChildren<Renderer>();
                        }

                        if (renderer != null)
                        {
                            renderer.material = m;
                        }
                    }

                    return res;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// For the rival side, swaps each paired model name: "low" becomes "low2", and "lowportero"
    /// becomes "low2portero". Names outside these pairs are returned unchanged.
    /// </summary>
    string GetNombreModeloJugador(string modelo, bool es_rival)
    {
        switch (modelo)
        {
            case "low":
                return es_rival ? "low2" : "low";
            case "low2":
                return es_rival ? "low" : "low2";
            case "low2portero":
                return es_rival ? "lowportero" : "low2portero";
            case "lowportero":
                return es_rival ? "low2portero" : "lowportero";
            case "jugador":
                return es_rival ? "oponente" : "jugador";
            case "oponente":
                return es_rival ? "jugador" : "oponente";
        }
        return modelo;
    }

    /// <summary>
    /// Places the object at the slot with zero local position and rotation. It plays pose on its
    /// Animation if that clip exists, or else passes pose to a MeshSelector. When animationStart
    /// &gt; 0 the clip loops. Otherwise ClampForever holds the last frame once the clip ends.
    /// </summary>
    GameObject Acoplar(Transform root, GameObject prefab, string pose, float animationSpeedup, float animationStart, bool instantiate)
    {
        // Only the text before the first space is used, so "correr 2" plays "correr".
        pose = pose.Split(' ')[0];

        if (prefab != null)
        {

            GameObject perso = null;
            if (instantiate)
            {
                perso = Instantiate(prefab);
            }
            else
            {
                perso = prefab;
            }
            perso.transform.parent = root;
            perso.transform.localPosition = Vector3.zero;
            perso.transform.localRotation = Quaternion.identity;
            SombraJugador sombra = perso.GetComponentInChildren<SombraJugador>();
            if (sombra != null)
            {
                // Refreshes the shadow's placement now that the object has been moved.
                sombra.ActualizarPos();
            }
            Animation a = perso.GetComponentInChildren<Animation>();
            if (!string.IsNullOrEmpty(pose) && a != null)
            {
                a.enabled = true;
                AnimationClip clip = a.GetClip(pose);
                if (clip != null)
                {
                    a.Stop();
                    if(animationStart>0)
                    {
                        clip.wrapMode = WrapMode.Loop;
                    }
                    else
                    {
                        clip.wrapMode = WrapMode.ClampForever;
                    }
                    // A 0.01-second crossfade is effectively an immediate switch. PlayMode.StopAll
                    // stops any other clip on the same Animation.
                    a.CrossFade(pose, 0.01f, PlayMode.StopAll);
                    foreach(AnimationState state in a)
                    {
                        state.speed = animationSpeedup;
                        state.time = state.length * animationStart;
                    }
                }
            }
            else
            {
                MeshSelector ms = perso.GetComponentInChildren<MeshSelector>();
                if (ms != null)
                {
                    ms.SetMesh(pose);
                }
            }
            return perso;
        }
        return null;
    }

    /// <summary>
    /// Unlike Acoplar, the pose is handed to the character's Character component. A character
    /// without that component stays parented but only logs a warning.
    /// </summary>
    void AcoplarPersonaje(Transform root, Transform perso, string pose, float animationSpeedup)
    {
        if (root != null && perso != null)
        {
            perso.parent = root;
            perso.localPosition = Vector3.zero;
            perso.localRotation = Quaternion.identity;
            perso.gameObject.SetActive(true);
            Character character = perso.GetComponentInChildren<Character>();
            if (character)
            {
                character.PlayAnimation(pose, false,0,animationSpeedup, false);
            }
            else
            {
                Debug.LogWarning("AcoplarPersonaje: No pude encontrar script Character para el personaje " + perso.name);
            }
        }
    }


    //Lo primero es desacoplar los personajes de la escena de una escena antes de instanciar la escena de nuevo,
    //estén o no estén en la escena.
    void DesacoplarPersonajesYCamara()
    {
        // Destroy is deferred to the end of the frame, but the list is emptied immediately.
        foreach (GameObject g in _balones)
        {
            Destroy(g);            
        }
        _balones.Clear();
        for (int i = 0; i < _prefabPool.Length; ++i)
        {
            GameObject go = _prefabPool[i].obj;
            if (go != null)
            {
                // Deactivating is what makes an instance reusable, since GetFromPool only takes
                // inactive entries.
                go.SetActive(false);
                go.transform.parent = RootNode;
            }
        }
        if (Jugador != null)
        {
            Jugador.parent = RootNode;
            Jugador.gameObject.SetActive(false);
        }
        if (Oponente != null)
        {
            Oponente.parent = RootNode;
            Oponente.gameObject.SetActive(false);
        }
        if (Camara != null)
        {
            if (Camara.parent != null)
            {
                // DetachChildren releases every child of the camera slot, not only the camera,
                // before the camera is parked under RootNode.
                Camara.parent.DetachChildren();
                Camara.parent = RootNode;
            }
        }
    }

    private class EntradaCamara
    {
        public Transform tr;
        public float fov;
    }

    List<EntradaCamara> _camarasEscenaActual;

    /// <summary>
    /// Out-of-range indices, or no current scene, leave the camera unchanged. The half turn around
    /// Y makes the camera look along the slot's negative Z axis.
    /// </summary>
    void CambiarCamara(int i)
    {
        if (_escenaActual != null)
        {
            if ((i < _camarasEscenaActual.Count) && (i >= 0))
            {
                Transform tr = _camarasEscenaActual[i].tr;
                Camara.GetComponent<Camera>().fieldOfView = _camarasEscenaActual[i].fov;
                Camara.transform.parent = tr;
                Camara.transform.localPosition = Vector3.zero;
                Camara.transform.localRotation = Quaternion.Euler(0, 180, 0);
            }
        }
    }

    /// <summary>
    /// The FOV comes from the pose part of the node name. For example, "camara@35" gives 35, and
    /// "camara" gives DefaultCameraFOV. float.TryParse reads the number in the current culture.
    /// </summary>
    void AnyadirCamara(Transform tr, string fov, float animationSpeedup)
    {
        EntradaCamara ec = new EntradaCamara();
        ec.tr = tr;
        if (!float.TryParse(fov, out ec.fov))
        {
            ec.fov = DefaultCameraFOV;
        }
        _camarasEscenaActual.Add(ec);
    }

    /// <summary>
    /// Returns null for a null prefab. The parent must be non-null.
    /// </summary>
    GameObject AcoplarSombra(GameObject prefab, GameObject parent)
    {
        if (prefab != null)
        {
            GameObject res = Instantiate(prefab);
            res.transform.parent = parent.transform;
            res.transform.localPosition = Vector3.zero;
            res.transform.localRotation = Quaternion.identity;
            return res;
        }
        return null;
    }

    void PoblarEscena(GameObject root, bool es_rival, bool invertir, float animationSpeedup, float animationStart)
    {
        // This array is taken once before the loop, so balls, pooled characters and shadows
        // attached during the loop are not themselves parsed.
        Transform[] children = root.GetComponentsInChildren<Transform>();

        for (int i = 0, c = children.Length; i < c; ++i)
        {
            Transform child = children[i];
            GameObject perso = null;
            if (child != root.transform)
            {
                EntradaPrefab ecene = GetEntradaPrefab(child.name.ToLower());
                switch (ecene.modelo)
                {
                    // "jugador" nodes get Jugador and "oponente" nodes get Oponente, with the two
                    // swapped when es_rival is set.
                    case "jugador":
                        if (!es_rival)
                        {
                            if ((this.Jugador != null))
                            {
                                NGUITools.SetActive(this.Jugador.gameObject, true);
                                if (!_sombraAJugador)
                                {
                                    AcoplarSombraAHueso(PrefabSombraJugadorDinamica, this.Jugador.gameObject, "Bip001");
                                    _sombraAJugador = true;
                                }
                                AcoplarPersonaje(child, this.Jugador, ecene.pose, animationSpeedup);
                            }
                            else
                            {
                                PRINOTRADebug.LogWarning("RetosPlayer:PoblarEscena: Jugador == null !");
                            }
                        }
                        else
                        {
                            if (Oponente != null)
                            {
                                NGUITools.SetActive(Oponente.gameObject, true);
                                if (!_sombraAOponente)
                                {
                                    AcoplarSombraAHueso(PrefabSombraJugadorDinamica, Oponente.gameObject, "Bip001");
                                    _sombraAOponente = true;
                                }
                                AcoplarPersonaje(child, Oponente, ecene.pose, animationSpeedup);
                            }
                            else
                            {
                                PRINOTRADebug.LogWarning("RetosPlayer:PoblarEscena: Oponente == null!");
                            }

                        }
                        break;
                    case "oponente":
                        if (!es_rival)
                        {
                            if (Oponente != null)
                            {
                                NGUITools.SetActive(Oponente.gameObject, true);
                                if (!_sombraAOponente)
                                {
                                    AcoplarSombraAHueso(PrefabSombraJugadorDinamica, Oponente.gameObject, "Bip001");
                                    _sombraAOponente = true;
                                }
                                AcoplarPersonaje(child, Oponente, ecene.pose, animationSpeedup);
                            }
                            else
                            {
                                PRINOTRADebug.LogWarning("RetosPlayer:PoblarEscena: Oponente == null!");
                            }

                        }
                        else
                        {
                            if ((this.Jugador != null))
                            {
                                if (!_sombraAJugador)
                                {
                                    AcoplarSombraAHueso(PrefabSombraJugadorDinamica, this.Jugador.gameObject, "Bip001");
                                    _sombraAJugador = true;
                                }
                                AcoplarPersonaje(child, this.Jugador, ecene.pose, animationSpeedup);
                            }
                            else
                            {
                                PRINOTRADebug.LogWarning("RetosPlayer:PoblarEscena: Jugador == null!");
                            }
                        }
                        break;
                    case "camara":
                        // For camera nodes, the pose field carries the FOV.
                        AnyadirCamara(child, ecene.pose, animationSpeedup);
                        break;
                    case "balon":
                        // Balls are fresh instances with an empty pose, so only a MeshSelector on
                        // the ball is touched.
                        perso = Acoplar(child, PrefabBalon, string.Empty, animationSpeedup, animationStart, true);
                        if (perso != null)
                        {
                            AcoplarSombra(PrefabSombraBalon, perso);
                        }
                        _balones.Add(perso);
                        break;
                    default:
                        // Any other node name is treated as a pooled player model, swapped for the
                        // rival side. Names with no matching prefab, such as plain helper nodes,
                        // get null and are left empty.
                        GameObject go = GetFromPool(GetNombreModeloJugador(ecene.modelo, es_rival));
                        if (go != null)
                        {
                            perso = Acoplar(child, go, ecene.pose, animationSpeedup, animationStart, false);
                        }
                        break;
                }
            }
        }
    }
}
