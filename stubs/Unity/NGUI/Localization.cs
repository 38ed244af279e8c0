// Replaces NGUI 2.x (Localization): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>NGUI's localization; the game translates with its own I18N and only names this type.</summary>
public class Localization : MonoBehaviour
{
}
