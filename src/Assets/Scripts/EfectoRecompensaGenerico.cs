/*
 * Shows an animated reward popup. Configurar looks up a prefab path for the reward type, loads it
 * from Resources, adds it under Contenido2D and passes the reward data to its
 * WidgetContenidoRecompensa. Comenzar plays the entry clip and then crossfades into a looping idle
 * clip. Cerrar stops the entry and plays the exit clip, returning its length so a caller can wait
 * for it. Estado exposes the current phase. Awake must run before Configurar, because Configurar
 * depends on the map that Awake builds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EfectoRecompensaGenerico : MonoBehaviour {
	public Animation Anim;
	public GameObject Contenido2D;

	public string PathPrefabEscudos = "Prefabs/MensajesGUI/Prefab_RecompensaEscudos";
	public string PathPrefabCash = "Prefabs/MensajesGUI/Prefab_RecompensaCash";
	public string PathPrefabFama = "Prefabs/MensajesGUI/Prefab_RecompensaFama";
	public string PathPrefabItem = "Prefabs/MensajesGUI/Prefab_RecompensaItem";
	public string PathPrefabPHabilidad = "Prefabs/MensajesGUI/Prefab_RecompensaPHabilidad";
	public string PathPrefabSubida = "Prefabs/MensajesGUI/Prefab_RecompensaSubida";

	private AnimationClip entrada;
	private AnimationClip salida;
	private AnimationClip bucle;

	private EstadoEfecto _estado;
	public EstadoEfecto Estado { get { return _estado; } }
	private ContenidoRecompensa _contenido;
	private Dictionary<TipoRecompensa, string> _diccionarioContenidos;

	private void Awake(){
		entrada = Anim.GetClip("entrada_2d");
		salida = Anim.GetClip("salida_2d");
		bucle = Anim.GetClip("bucle_2d");

		// The idle clip keeps repeating until Cerrar starts the exit.
		bucle.wrapMode = WrapMode.Loop;

		ConfigurarDiccionarioContenidos();
		_estado = EstadoEfecto.Configurando;
	}

	/// <summary>
	/// The path fields are read only here, so changing them after Awake does not affect later
	/// Configurar calls. Dictionary.Add throws on a repeated key, so each type may appear only
	/// once.
	/// </summary>
	private void ConfigurarDiccionarioContenidos(){
		_diccionarioContenidos = new Dictionary<TipoRecompensa, string>();
		_diccionarioContenidos.Add(TipoRecompensa.RecompensaCash,PathPrefabCash);
		_diccionarioContenidos.Add(TipoRecompensa.RecompensaEscudos,PathPrefabEscudos);
		_diccionarioContenidos.Add(TipoRecompensa.RecompensaFama,PathPrefabFama);
		_diccionarioContenidos.Add(TipoRecompensa.RecompensaItem,PathPrefabItem);
		_diccionarioContenidos.Add(TipoRecompensa.RecompensaSubida,PathPrefabSubida);
		_diccionarioContenidos.Add(TipoRecompensa.RecompensaPHabilidad,PathPrefabPHabilidad);
	}

	/// <summary>
	/// Both coroutines are started by name, which is what lets StopCoroutine halt Entrada by name.
	/// The return value is in seconds.
	/// </summary>
	public float Cerrar(){
		StopCoroutine("Entrada");
		StartCoroutine("Salida");
		return salida.length;
	}

	public void Configurar(ContenidoRecompensa contenido){
		_contenido = contenido;
		string path = string.Empty;
		// An unmapped type, a failed load or a prefab without the widget leaves the popup with no
		// content, yet the state still becomes Listo.
		if (_diccionarioContenidos.TryGetValue(contenido.Tipo, out path)){
			GameObject prefabContenido = Resources.Load<GameObject>(path);
			if (prefabContenido!=null){
				GameObject contenidoCreado = NGUITools.AddChild(Contenido2D,prefabContenido);
				if (contenidoCreado!=null){
					WidgetContenidoRecompensa widget = contenidoCreado.GetComponent<WidgetContenidoRecompensa>();
					if (widget!=null){
						widget.Configurar(contenido);
					}
				}
			}
		}

		_estado = EstadoEfecto.Listo;
	}

	public void Comenzar(){
		StartCoroutine("Entrada");
	}

	private IEnumerator Entrada(){
		_estado = EstadoEfecto.Entrando;
		Anim.Play("entrada_2d",PlayMode.StopAll);

		// If Cerrar stops this coroutine during the wait, the loop never replaces the exit clip.
		yield return new WaitForSeconds(entrada.length);

		Anim.CrossFade("bucle_2d",0.01f,PlayMode.StopAll);
		_estado = EstadoEfecto.Estatico;
	}

	private IEnumerator Salida(){
		_estado = EstadoEfecto.Saliendo;
		Anim.CrossFade("salida_2d",0.01f,PlayMode.StopAll);

		yield return new WaitForSeconds(salida.length);

		_estado = EstadoEfecto.Listo;
	}

	[System.Serializable]
	public class ContenidoRecompensa{
		public TipoRecompensa Tipo;
		public int Cantidad;
		public Item ItemRecompensa;
	}

	public enum EstadoEfecto{
		Configurando=0
			,Listo=1
			,Entrando=2
			,Estatico=3
			,Saliendo=4
			,Terminado=5
	}

	public enum TipoRecompensa{
		RecompensaEscudos=0
			,RecompensaCash=1
			,RecompensaPHabilidad=2
			,RecompensaItem=3
			,RecompensaFama=4
			,RecompensaSubida=5
	}
}
