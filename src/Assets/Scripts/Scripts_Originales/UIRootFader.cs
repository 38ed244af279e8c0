/*
 * Holds inspector references to a panel, a sprite and a tween.
 */
using UnityEngine;

public class UIRootFader : MonoBehaviour
{
	public UIPanel Panel;
	public UISprite Sprite;
	public UITweener Tween;
}
