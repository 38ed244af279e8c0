/*
 * An empty GUI state that adds nothing to GUIEstadoBase's behaviour.
 */
using UnityEngine;

public class GUIAsignarPuntosFinalReto : GUIEstadoBase {

}
