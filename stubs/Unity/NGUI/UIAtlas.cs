// Replaces NGUI 2.x (UIAtlas): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>A sprite atlas; the game's code only passes it on to sprites.</summary>
public class UIAtlas : MonoBehaviour
{
}
