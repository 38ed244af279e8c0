/*
 * Asset holding the sequences that SceneSequencer.GetSequences searches.
 */
using UnityEngine;

public class SceneSequencerData : ScriptableObject
{
	public SceneSequencer.Sequence[] Secuencias = null;

};
