/*
 * Instantiates Prefab and, for each name in Poses, cross-fades to that clip, waits one second and
 * bakes the skinned mesh into a new Mesh kept in Meshes. Nothing is baked if the instance lacks a
 * SkinnedMeshRenderer or an Animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoMeshBaker : MonoBehaviour {

	public GameObject Prefab;
	public string[] Poses;
	public Mesh[] Meshes;
	
	void Start() {
		StartCoroutine("BakeMeshes");
	}

	IEnumerator BakeMeshes() {
		GameObject go = GameObject.Instantiate(Prefab) as GameObject;
		SkinnedMeshRenderer skmesh = go.GetComponentInChildren<SkinnedMeshRenderer>();
		Animation anim = go.GetComponentInChildren<Animation>();
		List<Mesh> meshes = new List<Mesh>();
		if (skmesh!=null && anim!=null) {
			foreach (string pose in Poses) {
				anim.CrossFade(pose, 0.1f, PlayMode.StopAll);
				yield return new WaitForSeconds(1f);
				Mesh mesh = new Mesh();
				skmesh.BakeMesh(mesh);				
				meshes.Add(mesh);
				Meshes = meshes.ToArray();
			}	
		}
		
	}
}
