/*
 * At start, picks the texture option that matches the screen's aspect ratio and assigns its image
 * to the UITexture. It then moves and scales the progress bar with the position and scale set for
 * that ratio. Images of all other options are dropped afterwards.
 */
using System;
using UnityEngine;

/// <summary>
/// Para evitar problemas de imagenes mal adaptadas: NO cambiar la imagen solo por código. Hacerlo con UITextureSwitcher
/// </summary>
[RequireComponent(typeof(UITexture))]
public class UITextureSwitcher : MonoBehaviour
{
    [System.Serializable]
    public enum ScreenType
    {
        SCREEN_43 = 0,
        SCREEN_43_HD = 1,
        SCREEN_32,
        SCREEN_32_HD,
        SCREEN_169,
        SCREEN_169_HD,
        SCREEN_DEFAULT
    }

    [System.Serializable]
    public class Option
    {
        public ScreenType Type;
        public Texture2D Image;
        public float rotation;
        public float width;
        public float height;
    }

    public Transform ProgressBarObj;

    public Vector3 Posicion32;
    public Vector3 Posicion169;
    public Vector3 Posicion43;

    public Vector3 Escala32;
    public Vector3 Escala169;
    public Vector3 Escala43;

    /// <summary>
    /// Width over height, times 100, is compared against the thresholds. For example, 1920x1080
    /// gives 177.8, above 170, so 16:9; 960x640 gives 150, so 3:2; 1024x768 gives 133.3, so 4:3.
    /// Anything up to 130 is treated as default. The HD types are never returned here.
    /// </summary>
    public ScreenType MyScreenType
    {
        get
        {
            // las ratios son multiplicadas por 100, para no usar decimales
            float myRatio = (float)Screen.width / Screen.height * 100f;
            if (myRatio > 170)                  //16:9 = 1,777
                return ScreenType.SCREEN_169;
            else if (myRatio > 145)             //3:2 = 1,5
                return ScreenType.SCREEN_32;
            else if (myRatio > 130)             //4:3 = 1,333
                return ScreenType.SCREEN_43;
            else
                return ScreenType.SCREEN_DEFAULT;
        }
    }

    public Option[] Options;

    void Start()
    {
        ScreenType myType = MyScreenType;
        // Every option whose type matches is applied in turn, so when there are duplicates the
        // last one wins. Nothing is applied when no option matches.
        foreach (Option o in Options)
        {
            if (myType == o.Type)
            {
                UITexture tex = GetComponent<UITexture>();
                if (tex != null)
                {
                    tex.mainTexture = o.Image;

                    // The default type shares the 16:9 position and scale.
                    switch (o.Type)
                    {
                        case ScreenType.SCREEN_169:
                        case ScreenType.SCREEN_169_HD:
                        case ScreenType.SCREEN_DEFAULT:

                            ProgressBarObj.localPosition = Posicion169;
                            ProgressBarObj.localScale = Escala169;
                            break;

                        case ScreenType.SCREEN_32:
                        case ScreenType.SCREEN_32_HD:

                            ProgressBarObj.localPosition = Posicion32;
                            ProgressBarObj.localScale = Escala32;
                            break;

                        case ScreenType.SCREEN_43:
                        case ScreenType.SCREEN_43_HD:

                            ProgressBarObj.localPosition = Posicion43;
                            ProgressBarObj.localScale = Escala43;
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        // Ya lo hemos procesado => eliminamos opciones
        foreach (Option o in Options)
        {
            // Clearing the non-matching images drops this component's references to textures for
            // other ratios. The matching option keeps its image.
            if (myType != o.Type)
            {
                o.Image = null;
            }
        }
    }
}
