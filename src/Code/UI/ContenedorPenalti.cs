/*
 * Holds the shootout penalty markers plus the sudden-death marker; on start it resets them all and
 * hides sudden death.
 */
using UnityEngine;

public class ContenedorPenalti : MonoBehaviour 
{
    public ElementoPenalti[] Penaltis;
    public ElementoPenalti MuerteSubita;
 
    private void Start()
    {
        Reset();
    }

    private void Reset()
    {
        foreach (ElementoPenalti penalti in Penaltis)
        {
            penalti.Reset();
            MuerteSubita.Reset();
        }

        NGUITools.SetActive(MuerteSubita.gameObject, false);
    }
}
