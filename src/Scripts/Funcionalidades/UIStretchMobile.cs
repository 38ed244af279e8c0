/*
 * Resizes this object's own transform every frame from a reference rectangle. The rectangle comes
 * from the panel's clip area or the screen, then from a container widget's scaled bounds, then
 * from the camera's pixel rectangle, tried in that order. Style picks which axes are scaled and
 * whether height alone drives both, and relativeSize multiplies the result. Nothing changes while
 * an attached animation is playing.
 */
using UnityEngine;

/// <summary>
/// Attach this script as a child of a UISprite to stretch it to fill the whole screen. It's the perfect way to create a splash screen.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/StretchMobile")]
public class UIStretchMobile : MonoBehaviour
{
    public enum Style
    {
        None,       //let the widget and panel transform sizes it
        Horizontal,
        Vertical,
        Both,
        BasedOnHeight,  //aspect ratio keeps window
        BasedOnHeightFullscreen
    }

    public Camera uiCamera;
    public UIWidget widgetContainer;
    public UIPanel panelContainer;
    public Style style;
	public Vector2 relativeSize = Vector2.one;
    
    Transform mTrans;
    UIRoot mRoot;
    Animation mAnim;
    Rect mRect;

    void Awake ()
    {
        mAnim = GetComponent<Animation>();
        mRect = new Rect();
        mTrans = transform;
    }

    void Start ()
    {
        if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
    }

    void Update ()
    {
        // While an animation on this object is playing, it owns the scale, so the stretch waits
        // until the animation stops.
        if (mAnim != null && mAnim.isPlaying) return;

        if (style != Style.None)
        {
            float adjustment = 1f;

            if (panelContainer != null)
            {
                // An unclipped panel is treated as a screen-sized rectangle centred on the origin.
                // For example, a 1280x720 screen gives xMin -640, xMax 640, yMin -360 and yMax
                // 360.
                if (panelContainer.clipping == UIDrawCall.Clipping.None)
                {
                    mRect.xMin = -Screen.width * 0.5f;
                    mRect.yMin = -Screen.height * 0.5f;
                    mRect.xMax = -mRect.xMin;
                    mRect.yMax = -mRect.yMin;
                }
                else
                {
                    Vector4 range = panelContainer.clipRange;
                    // clipRange holds the centre in x,y and the size in z,w, so the corner is the
                    // centre minus half the size.
                    mRect.x = range.x - (range.z * 0.5f);
                    mRect.y = range.y - (range.w * 0.5f);
                    mRect.width = range.z;
                    mRect.height = range.w;
                }
            }
            else if (widgetContainer != null)
            {
                Transform t = widgetContainer.cachedTransform;
                Vector3 myScale = t.localScale;
                Vector3 myPos = t.localPosition;

                Vector3 size = widgetContainer.relativeSize;
                Vector3 offset = widgetContainer.pivotOffset;

                offset.y -= 1f;
                offset.x *= widgetContainer.relativeSize.x * myScale.x;
                offset.y *= widgetContainer.relativeSize.y * myScale.y;

                mRect.x = myPos.x + offset.x;
                mRect.y = myPos.y + offset.y;
                mRect.width = size.x * myScale.x;
                mRect.height = size.y * myScale.y;
            }
            else if (uiCamera != null)
            {
                mRect = uiCamera.pixelRect;
                // Only the camera branch takes a pixel-size adjustment from the root; the panel
                // and widget branches keep an adjustment of 1.
                if (mRoot != null) adjustment = mRoot.pixelSizeAdjustment;
            }
            else return;

            float pw = mRect.width;
            float ph = mRect.height;

            // When the root rescales pixels, the size is brought to the root's active height. For
            // example, ph 1080 with activeHeight 720 scales both pw and ph by about 0.667. The ph
            // > 1 check avoids dividing by a zero or tiny height.
            if (adjustment != 1f && ph > 1f)
            {
                float scale = mRoot.activeHeight / ph;
                pw *= scale;
                ph *= scale;
            }

            Vector3 scaleNow = mTrans.localScale;
            if (style == Style.BasedOnHeight)
            {
                // Both height-based styles set x and y from the height alone, so the aspect of
                // relativeSize is kept whatever the width is.
                scaleNow.x = relativeSize.x * ph;
                scaleNow.y = relativeSize.y * ph;
            }
            else if (style == Style.BasedOnHeightFullscreen)
            {
                scaleNow.x = relativeSize.x * ph;
                scaleNow.y = relativeSize.y * ph;
            }
            else
            {
                if (style == Style.Both || style == Style.Horizontal) scaleNow.x = relativeSize.x * pw;
                if (style == Style.Both || style == Style.Vertical) scaleNow.y = relativeSize.y * ph;
            }

            // The scale is written only when it differs, so an unchanged transform is not touched
            // every frame.
            if (mTrans.localScale != scaleNow) mTrans.localScale = scaleNow;
        }
    }
}
