/*
 * Moves a set of background players around a field by repeatedly picking a shared random goal and
 * handing it to every movement controller found under this object, and skins the two teams with
 * shirt materials. ConfigureTeams requests each team's texture, then a coroutine waits until both
 * materials exist before applying them to the Locals and Visitors renderers and setting
 * IsConfigured. OnEnable collects the controllers once and starts the goal loop. Update then steps
 * each controller with the frame's delta time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FieldRandomPlayers : MonoBehaviour
{
    public float xMax, zMax;
    public float xMin, zMin;
    public Vector3 InitalGoal;
    public float ZGoalJitter;
    public float XGoalJitter;
    public float TimeInterval;
    public float TimeIntervalJitter;
    public GameObject[] Locals;
    public GameObject[] Visitors;
    public Shader PlayerShader;
    public Texture2D DefaultTexture;

    private Vector3 currentGoal;
    private UltralowMovementController[] _players;

    private Material _localMaterial;
    private Material _visitorMaterial;
    private Material _goalKeeperMaterial;

    /// <summary>
    /// False from the start of ConfigureTeams until ChangeTeamEquipments has applied both
    /// materials.
    /// </summary>
    private bool _isConfigured;
    public bool IsConfigured { get { return _isConfigured; } }

    private Material setupMaterial(Texture2D tex, Shader shader)
    {
        var mat = new Material(shader);
        mat.mainTexture = tex;
        return mat;
    }

    /// <summary>
    /// The old material is destroyed first, leaving the field null. With a remote image, the
    /// download callback sets the new material later and writes the field directly, because a ref
    /// parameter cannot be captured in a lambda. Any status other than DONE or DONE_CACHED falls
    /// back to DefaultTexture.
    /// </summary>
    private void RequestTeamImage(ref Material mat, bool isLocal, ImagenCacheable remoteImage)
    {

        if (mat != null)
        {
            GameObject.Destroy(mat);
            mat = null;
        }

        if (remoteImage != null)
        {
            ImageManager.Instance.RequestImage(Config.CDN, remoteImage.ruta, remoteImage.version, true, (ImageManager.RequestStatus status, Texture2D texture) => 
            {
                switch(status) 
                {
                    case ImageManager.RequestStatus.DONE:
                    case ImageManager.RequestStatus.DONE_CACHED:
                        Material finalShirtMat = setupMaterial(texture, PlayerShader);
                        if (isLocal)
                            _localMaterial = finalShirtMat;
                        else
                            _visitorMaterial = finalShirtMat;
                        break;

                    default:
                        Material finalDefaultMat = setupMaterial(DefaultTexture, PlayerShader);
                        if (isLocal)
                            _localMaterial = finalDefaultMat;
                        else
                            _visitorMaterial = finalDefaultMat;
                        break;
                }
            });
        } 
        else
        {
            mat = setupMaterial(DefaultTexture, PlayerShader);
        }
    }

    public void ConfigureTeams(ImagenCacheable imageLocal, ImagenCacheable imageVisitor)
    {
        _isConfigured = false;

        RequestTeamImage(ref _localMaterial, true, imageLocal);
        RequestTeamImage(ref _visitorMaterial, false, imageVisitor);

        StartCoroutine(ChangeTeamEquipments());
    }

    private IEnumerator ChangeTeamEquipments()
    {
        // Polls once per frame until both downloads, or their defaults, have produced materials.
        while (_localMaterial == null || _visitorMaterial == null)
            yield return new WaitForEndOfFrame();

        ChangeMaterialForGameObjects(Locals, _localMaterial);
        ChangeMaterialForGameObjects(Visitors, _visitorMaterial);

        _isConfigured = true;
    }

    private void ChangeMaterialForGameObjects(GameObject[] gameobjects, Material mat)
    {
        for (var i = 0; i < gameobjects.Length; i++) {
            // Only the first Renderer under each object is reskinned; objects without one are
            // skipped.
            var r = gameobjects[i].GetComponentInChildren<Renderer>();
            if (r != null)
                r.material = mat;
        }
    }

    // Use this for initialization
    void Start() {
    }

    // Activa el refresco de que players tiene que ir especificamente
    void OnEnable()
    {
        // Controllers are gathered once, on the first enable, and reused afterwards.
        if (_players == null)
            _players = GetComponentsInChildren<UltralowMovementController>();

        StartCoroutine("AssignPlayers");
    }

    private Vector3 GetNextGoal() {
        Vector3 temp = currentGoal;
        // Random walk around the previous goal: with x at 5, XGoalJitter 2 and xMax 6, x is drawn
        // from 3 to 7 and then clamped to at most 6.
        temp.x += UnityEngine.Random.Range(-XGoalJitter, XGoalJitter);
        temp.z += UnityEngine.Random.Range(-ZGoalJitter, ZGoalJitter);

        temp.x = Mathf.Clamp(temp.x, xMin, xMax);
        temp.z = Mathf.Clamp(temp.z, zMin, zMax);

        temp.y = 0f;
        return temp;
    }

    IEnumerator AssignPlayers() 
    {
        while (true) {
            currentGoal = GetNextGoal();
            if (_players != null)
                foreach (var player in _players)
                    player.AssignGoal(currentGoal);

            // With TimeInterval 3 and TimeIntervalJitter 1, the next goal comes after 2 to 4
            // seconds.
            float t = this.TimeInterval + UnityEngine.Random.Range(-TimeIntervalJitter, TimeIntervalJitter);
            yield return new WaitForSeconds(t);
        }
    }

    void Update()
    {
        // Call the next frame
        if (_players != null)
            for (int i = 0; i < _players.Length; i++)
                _players[i].PlayerUpdate(Time.deltaTime);
    }
}
