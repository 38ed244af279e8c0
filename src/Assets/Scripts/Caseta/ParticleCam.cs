/*
 * Spawns a random particle prefab at a screen point, a fixed distance in front of this camera, and
 * parents it to the camera; the first instance created is exposed through the static Instance.
 */
using UnityEngine;

public class ParticleCam : MonoBehaviour
{
    static ParticleCam _stInstance;
    public GameObject[] ParticlePrefabs;
    public float ParticleDistance = 5.0f;

    public static ParticleCam Instance { get { return _stInstance; } }

    void Awake()
    {
        // A second instance only logs an error, and Instance keeps pointing at the first.
        if (Instance != null)
        {
            PRINOTRADebug.LogError("Duplicate Particle instances not allowed !");
            return;
        }

        _stInstance = this;
    }

    public void CreateParticleSystem(Vector2 pos)
    {
        Vector3 screenPos = new Vector3(pos.x, pos.y, ParticleDistance);
        // ScreenToWorldPoint reads z as a distance from the camera.
        Vector3 worldPos = GetComponent<Camera>().ScreenToWorldPoint(screenPos);

        int index = Random.Range(0, ParticlePrefabs.Length);
        GameObject rainbow = (GameObject)Instantiate(ParticlePrefabs[index], worldPos, Quaternion.identity);
        rainbow.transform.parent = this.transform;
    }
}
