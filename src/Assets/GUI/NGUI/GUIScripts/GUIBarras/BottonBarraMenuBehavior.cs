/*
 * Turns an NGUI click on a menu-bar button into a scene load through StateManager, with the level
 * name chosen from the button's opcion.
 */
using UnityEngine;

public class BottonBarraMenuBehavior : MonoBehaviour
{
	public EOpcionesBarraMenu opcion;
	
	void OnClick()
	{
		// Each listed enum value loads the level with the same name. A value not listed here
		// leaves the click without effect.
		switch(opcion)
		{
		case EOpcionesBarraMenu.Home:
			StateManager.Instance.LoadLevel("Home");
			break;
		case EOpcionesBarraMenu.Retos:
			StateManager.Instance.LoadLevel("Retos");
			break;
		case EOpcionesBarraMenu.Carrera:
			StateManager.Instance.LoadLevel("Carrera");
			break;
		case EOpcionesBarraMenu.Propiedades:
			StateManager.Instance.LoadLevel("Propiedades");
			break;
		case EOpcionesBarraMenu.Crafting:
			StateManager.Instance.LoadLevel("Crafting");
			break;
		case EOpcionesBarraMenu.Tienda:
			StateManager.Instance.LoadLevel("Tienda");
			break;
		case EOpcionesBarraMenu.Opciones:
			StateManager.Instance.LoadLevel("Opciones");
			break;
		case EOpcionesBarraMenu.WorldCup:
			StateManager.Instance.LoadLevel("WorldCup");
			break;
		}
	}
};
