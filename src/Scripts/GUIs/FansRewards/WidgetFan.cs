/*
 * Holds one fan row's widgets; each button handler forwards a same-named message to Master, which
 * FanController sets to its own object.
 */
using UnityEngine;

public class WidgetFan : MonoBehaviour 
{
	public UILabel	nombre;
	public UILabel	nivel;
	public UIEscudoConfigurable	escudo;
	public UISprite	estrella;
	
	public GameObject btnInvitar;
	public GameObject btnRetar;
	
	public GameObject	Master;
	
	
	void OnFavorito()
	{
		Master.SendMessage("OnFavorito");
	}
	
	void OnVisitar()
	{
		Master.SendMessage("OnVisitar");
	}
	
	void OnRetar()
	{
		Master.SendMessage("OnRetar");
	}
	
	void OnBorrar()
	{
		Master.SendMessage("OnBorrar");
	}
}
