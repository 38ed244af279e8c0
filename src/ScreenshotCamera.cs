/*
 * Orbits the object around Target, or around a named bone under it, each frame, using Elevation,
 * Rotation and Distance, with optional smoothing. Its Camera stays disabled and renders only on
 * request. RequestScreenshot raises a flag, and a coroutine started in Start renders once, waits
 * for the end of the frame and copies the pixels into LastScreenShot before lowering the flag.
 */
using UnityEngine;
using System.Collections;

public class ScreenshotCamera : MonoBehaviour
{

    public float Distance = 5f;
    public float Rotation;
    public float Elevation;
    public Transform Target;
    public string InitialBoneName = string.Empty;
    /// <summary>
    /// When set, the position of this bone replaces Target's position as the orbit centre.
    /// </summary>
    Transform _targetBone;

    public Vector3 TargetOffset = Vector3.zero;
    public bool SmoothMovement;
    public float SmoothSpeed = 0.1f;
    bool _screenshotRequested;

    float _lastRotation;
    float _lastElevation;
    float _lastDistance;

    public Texture2D LastScreenShot
    {
        get;
        set;
    }


    /// <summary>
    /// Becomes false as soon as a request is made and true again only after the new texture has
    /// been filled, since each request creates a new Texture2D.
    /// </summary>
    public bool ScreenShotReady
    {
        get
        {
            return (LastScreenShot != null) && (!_screenshotRequested);
        }
    }

    int _requestedWidth;
    int _requestedHeight;

    string _bone;
    public string TargetBoneName
    {
        get
        {
            return _bone;
        }

        // Searches under Target, which must be assigned. If no bone matches, the previous bone
        // stays in use.
        set
        {
            _bone = value;
            Transform trans = FindBone(Target, _bone);
            if (trans != null)
            {
                _targetBone = trans;
            }
        }
    }


    /// <summary>
    /// Returns the first transform named name among the descendants of root, excluding root itself.
    /// The recursion goes back over subtrees that GetComponentsInChildren already listed.
    /// </summary>
    Transform FindBone(Transform root, string name)
    {
        Transform[] children = root.GetComponentsInChildren<Transform>();
        for (int i = 0, c = children.Length; i < c; ++i)
        {
            Transform trans = children[i];
            if (trans != root)
            {
                if (trans.name == name)
                {
                    return trans;
                }
                else
                {
                    Transform match = FindBone(trans, name);
                    if (match != null)
                    {
                        return match;
                    }
                }
            }
        }
        return null;
    }

    // Use this for initialization
    void Start()
    {
        // Keeps the camera from rendering every frame, and fixes a square aspect ratio for the
        // captures.
        GetComponent<Camera>().enabled = false;
        GetComponent<Camera>().aspect = 1.0f;
        _lastRotation = Rotation;
        _lastElevation = Elevation;
        _lastDistance = Distance;

        StartCoroutine(CorutinaCaptura());
    }

    IEnumerator CorutinaCaptura()
    {
        while (true)
        {
            if (_screenshotRequested)
            {
                GetComponent<Camera>().enabled = true;
                LastScreenShot = new Texture2D(_requestedWidth, _requestedHeight, TextureFormat.ARGB32, false);
                LastScreenShot.filterMode = FilterMode.Trilinear;
                GetComponent<Camera>().Render();
                yield return new WaitForEndOfFrame();
                // ReadPixels copies from RenderTexture.active, so a w by h rectangle must fit
                // inside the camera's target.
                RenderTexture.active = GetComponent<Camera>().targetTexture;
                LastScreenShot.ReadPixels(new Rect(0, 0, _requestedWidth, _requestedHeight), 0, 0);
                LastScreenShot.Apply();
                RenderTexture.active = null;
                GetComponent<Camera>().enabled = false;
                // Cleared last, so ScreenShotReady turns true only after Apply.
                _screenshotRequested = false;

            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    void CallbackCaptura(ErrorRedBase error, string nousar)
    {
    }

    /// <summary>
    /// A second request made before the capture only overwrites the size.
    /// </summary>
    public void RequestScreenshot(int w, int h)
    {
        _screenshotRequested = true;
        _requestedWidth = w;
        _requestedHeight = h;
        
    }


    /// <summary>
    /// With smoothing on, each frame covers SmoothSpeed of the remaining gap. For example, with
    /// 0.1, a distance of 3 moves toward 5 by becoming 3.2, so the speed depends on frame rate.
    /// With elevation 0, rotation 0 and distance 5, the camera sits 5 units along negative Z from
    /// the target, facing it.
    /// </summary>
    void UpdateCameraTargets()
    {
        //Tweening si está activada la propiedad smooth
        if (SmoothMovement)
        {
            _lastDistance = Mathf.Lerp(_lastDistance, Distance, SmoothSpeed);
            _lastRotation = Mathf.Lerp(_lastRotation, Rotation, SmoothSpeed);
            _lastElevation = Mathf.Lerp(_lastElevation, Elevation, SmoothSpeed);
        }
        else
        {
            _lastDistance = Distance;
            _lastRotation = Rotation;
            _lastElevation = Elevation;
        }

        Vector3 targetPos = Target.position;
        if (_targetBone != null)
        {
            targetPos = _targetBone.position;
        }
        targetPos += TargetOffset;
        transform.rotation = Quaternion.Euler(_lastElevation, _lastRotation, 0);
        transform.position = (transform.rotation * new Vector3(0, 0, -_lastDistance)) + targetPos;
    }

    private void RequestScreenShot(int w, int h)
    {
        _screenshotRequested = true;
        _requestedWidth = w;
        _requestedHeight = h;
        
    }


    // Update is called once per frame
    void Update()
    {
        UpdateCameraTargets();
    }
}
