/*
 * Holds references to a round header's previous and next buttons and labels.
 */
using UnityEngine;

#region GUIWorldCup Helpers

public class InfoRoundHeader : MonoBehaviour
{
    public GameObject NextButton;
    public UILabel NextLabel;
    public GameObject PrevButton;
    public UILabel PrevLabel;
    public UILabel RoundLabel;
    public UILabel CurrentLabel;
}

#endregion
