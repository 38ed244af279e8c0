/*
 * Fills one item slot's widgets from an Item: its name, remote icon and equipped border and, in
 * equip mode, the equip button and level lock. The parameterless overload redraws the item stored
 * by the other overload, so it needs at least one earlier call with an item. WidgetsObjeto groups
 * the inspector references for the slot.
 */
using System;
using UnityEngine;

public class ItemEquipableReparableController : MonoBehaviour {
    public WidgetsObjeto widgets;
    public bool isEquipar = false;
    
    /// <summary>
    /// Null until ActualizarComponenteSlot(Item) is called.
    /// </summary>
    private Item objetoMostrado;

    public void ActualizarComponenteSlot(Item objeto) {
        objetoMostrado = objeto;
        ActualizarComponenteSlot();
    }

    public void ActualizarComponenteSlot() {
        widgets.lbNombre.text = objetoMostrado.nombre;
        if (objetoMostrado.imagen != null) {
            widgets.spIconoItem.LoadTexture(Config.CDN, objetoMostrado.imagen);
        }

        // The three increment rows are always hidden here.
        NGUITools.SetActive(widgets.Incremento1, false);
        NGUITools.SetActive(widgets.Incremento2, false);
        NGUITools.SetActive(widgets.Incremento3, false);

        bool equipado = DatosJugador.Jugador.equipo.GetEquipado(objetoMostrado);

        NGUITools.SetActive(widgets.spBordeElegido.gameObject, equipado);
        if (isEquipar) {
            // The equip button is shown only for items that are not equipped.
            NGUITools.SetActive(widgets.btnEquipar.gameObject, !equipado);
            // When the item's level is above the player's, the button is disabled and the level
            // lock is shown. For example, an item at level 5 is locked for a player at level 3.
            if (objetoMostrado.nivel > DatosJugador.Jugador.recursos.nivel) {
                widgets.btnEquipar.GetComponent<UIImageButton>().isEnabled = false;
            } else {
                widgets.btnEquipar.GetComponent<UIImageButton>().isEnabled = true;
            }
            NGUITools.SetActive(widgets.BloqueoNivel, (objetoMostrado.nivel > DatosJugador.Jugador.recursos.nivel));
            widgets.lbNivelMinimoRequerido.text = I18N.GetString("nivel").ToUpper() + " " + objetoMostrado.nivel.ToString();
        }
    }
}

[Serializable]
public class WidgetsObjeto {
    public UILabel lbNombre;
    public UISprite spFondo;
    public UISprite spBordeElegido;
    public UIRemoteTexture spIconoItem;
    public GameObject BloqueoNivel;
    public UILabel lbNivelMinimoRequerido;

    public GameObject Incremento1;
    public UILabel lbIncremento1;
    public UISprite spIncremento1;

    public GameObject Incremento2;
    public UILabel lbIncremento2;
    public UISprite spIncremento2;

    public GameObject Incremento3;
    public UILabel lbIncremento3;
    public UISprite spIncremento3;

    public GameObject btnEquipar;
}
