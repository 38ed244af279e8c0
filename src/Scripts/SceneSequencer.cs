/*
 * Defines the sequence and scene data types and picks sequences out of the Datos asset. Each
 * GetSequences overload returns every sequence whose anchors include the given anchor, or whose
 * plays include the given play or the "*" wildcard, or both, and whose attack situation fits the
 * ataque flag. An empty array comes back when nothing matches, and Datos must be set.
 */
using UnityEngine;

public class SceneSequencer : MonoBehaviour
{
	#region Clases

	public enum PlayerAspect
	{
		PLAYER,
		RANDOM,
		NOCHANGE
	}

	public enum PlayerAttack
	{
		ATAQUE,
		DEFENSA,
		AMBOS
	}

	/// <summary>
	/// Serializable, so Unity can store arrays of scenes inside sequence assets.
	/// </summary>
	[System.Serializable]
	public class Scene
	{
		public string Nombre = null;
		public string Texto = null;
		public PlayerAspect Aspecto = PlayerAspect.PLAYER;
		public string Seccion = null;
		public string[] Jugadas = null;
		public RetosPlayer.AnclasJugada Ancla;
		public bool FadeIn = false;
		public bool FadeOut = false;
		public bool Invertir = false;
		public float TiempoAnimacion = 5;
		public float MultiplicadorTiempo = 1;
	};
	[System.Serializable]
	public class Sequence
	{
		public string Nombre = null;
		public RetosPlayer.AnclasJugada[] Anclas = null;
		public string[] Jugadas = null;
		public PlayerAttack SituacionAtaque = PlayerAttack.ATAQUE;
		public SceneSequencer.Scene[] Escenas = null;
	};
	#endregion

	public SceneSequencerData Datos = null;

	/// <summary>
	/// ATAQUE matches only when attacking, DEFENSA only when defending, and AMBOS always.
	/// </summary>
	bool EsAtaque(PlayerAttack situacion, bool ataque) {
		switch (situacion) {
		case PlayerAttack.ATAQUE:
			return ataque;
		case PlayerAttack.DEFENSA:
			return !ataque;
		case PlayerAttack.AMBOS:
			return true;
		}
		return true;
	}
	public Sequence[] GetSequences(RetosPlayer.AnclasJugada ancla, string jugada, bool ataque) {
		Debug.Log("GetSequence: ancla: " + ancla + " jugada: " + jugada + "ataque: " + ataque );
		// Array.Exists throws on a null array, so every sequence checked needs non-null Anclas,
		// and non-null Jugadas once its anchor matches.
		return System.Array.FindAll<Sequence>(Datos.Secuencias, x => System.Array.Exists<RetosPlayer.AnclasJugada>(x.Anclas, y => ancla == y)
		              && System.Array.Exists<string>(x.Jugadas, z => jugada == z || z == "*")
		              && EsAtaque(x.SituacionAtaque,ataque)
	              );
	}
	public Sequence[] GetSequences(RetosPlayer.AnclasJugada ancla, bool ataque) {
		Debug.Log("GetSequence: ancla: " + ancla + " ataque: " + ataque );
		return System.Array.FindAll<Sequence>(Datos.Secuencias, x => System.Array.Exists<RetosPlayer.AnclasJugada>(x.Anclas, y => ancla == y)
		              && EsAtaque(x.SituacionAtaque,ataque)
		              );
	}
	public Sequence[] GetSequences(string jugada, bool ataque){
		Debug.Log("GetSequence:  jugada: " + jugada + "ataque: " + ataque );
		// A sequence that lists "*" matches any play name.
		return System.Array.FindAll<Sequence>(Datos.Secuencias, x => System.Array.Exists<string>(x.Jugadas, z => jugada == z  || z == "*")
		              && EsAtaque(x.SituacionAtaque,ataque));
	}
}
