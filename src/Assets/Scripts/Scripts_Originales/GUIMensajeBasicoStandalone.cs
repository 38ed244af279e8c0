/*
 * Holds inspector references for a message's title, body and two textures.
 */
using UnityEngine;

public class GUIMensajeBasicoStandalone : MonoBehaviour
{
    #region Referenciasprefabs
    public UILabel Titulo;
    public UILabel Cuerpo;
    public UIRemoteTexture TexturaRemota;
    public UITexture Textura;
	#endregion
}
