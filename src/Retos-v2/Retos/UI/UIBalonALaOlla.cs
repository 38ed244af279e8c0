/*
 * Holds inspector references to a coin button, its labels, radial sprite and shield texture, and a
 * video button.
 */
using UnityEngine;
public class UIBalonALaOlla : MonoBehaviour {

	public GameObject ButtonCoins;
	public UILabel LabelCantidad; 
	public UILabel LabelSegundos;
	public UILabel LabelBoton;
	public UISprite SpriteRadial;
	public UITexture TextureEscudos;

	public GameObject ButtonVideo;
	public UILabel LabelBotonVideo;
}
