/*
 * Holds the labels and icons of one row on the end-of-match goal board.
 */
using UnityEngine;

public class UILineaGolFinReto : MonoBehaviour {

    public UILabel LabelJugadorFavor;
    public UILabel LabelJugadorContra;
    public UILabel LabelMinuto;

    public UISprite IconoFavor;
    public UISprite IconoContra;
}
