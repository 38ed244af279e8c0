/*
 * On the first Update, combines every child mesh under this object into one mesh on the object's
 * own MeshFilter, then destroys the children and disables the component. Each source submesh stays
 * a separate submesh, so it keeps its material.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MergeSubMeshes : MonoBehaviour 
{
	private bool _merged;

	private void Start()
	{
		_merged = false;
	}

	public void Merge(GameObject root)
	{
		List<CombineInstance> _combineInstances = new List<CombineInstance>();
		List<Material> _materials = new List<Material>();
		MeshFilter _rootFilter = root.GetComponent<MeshFilter>();

		MeshFilter[] _filters = root.GetComponentsInChildren<MeshFilter>();
		foreach (MeshFilter filter in _filters)
		{
			if (filter != _rootFilter)
			{
				_materials.AddRange(filter.GetComponent<Renderer>().materials);

				// Adds one CombineInstance per submesh, in the same order as the materials added
				// above, so the merged materials array lines up with the merged submeshes.
				for (int i = 0; i < filter.mesh.subMeshCount; i++)
				{
					CombineInstance ci = new CombineInstance();

					ci.mesh = filter.sharedMesh;
					ci.subMeshIndex = i;
					// Moves child vertices from world space into the root's position and rotation,
					// without the root's scale, which is why the root's localScale is reset to one
					// below.
					ci.transform = Matrix4x4.TRS(root.transform.position, root.transform.rotation, Vector3.one).inverse * filter.transform.localToWorldMatrix;

					_combineInstances.Add(ci);
				}

				// Unity defers Destroy to the end of the frame, so the child meshes are still
				// available to CombineMeshes.
				Destroy(filter.gameObject);
			}
		}

		_rootFilter.mesh = new Mesh();
		// false keeps the submeshes separate, and true applies each instance's transform.
		_rootFilter.mesh.CombineMeshes(_combineInstances.ToArray(), false, true);

		_rootFilter.GetComponent<Renderer>().materials = _materials.ToArray();
		_rootFilter.transform.localScale = Vector3.one;

		_rootFilter.mesh.RecalculateBounds();
		_rootFilter.mesh.RecalculateNormals();

		_merged = true;
	}

	private void Update()
	{
		if (!_merged)
		{
			Merge(this.gameObject);
			this.enabled = false;
		}
	}
}
