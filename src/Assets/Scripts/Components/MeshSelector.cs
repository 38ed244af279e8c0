/*
 * Puts on this object's MeshFilter the entry from Meshes whose name matches the given name; if
 * several match, the last one wins, and with no filter or match nothing changes.
 */
using UnityEngine;

public class MeshSelector : MonoBehaviour {
    public Mesh[] Meshes;
    public void SetMesh(string mesh_name) {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter != null) {
            foreach (Mesh m in Meshes) {
                if (m.name == mesh_name) {
                    meshFilter.mesh = m;
                }
            }
        }
    }
}
