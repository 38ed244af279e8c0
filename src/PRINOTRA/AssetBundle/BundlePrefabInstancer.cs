using UnityEngine;

public class BundlePrefabInstancer : MonoBehaviour {

	public string BundleName;
	public string BundleFile;
	public string PrefabName;
	public int Version;
	public string CDN;
	public bool UseCache = true;
	
	private GameObject _prefab;
	private GameObject _prefabInstance;

	// Use this for initialization
	void Start () 
	{
		Reload();
	}
	
	public void Reload()
	{
		//remove previous object
		if (_prefabInstance!=null)
		{
			GameObject.Destroy(_prefabInstance);
		}
		
		if (_prefab!=null)
			GameObject.Destroy(_prefab);
		
		//request asyncrounous bundle load
	    PRINOTRA.AssetBundleManager.Instance.LoadAssetBundle(BundleName, BundleFile, CDN, Version, UseCache, SetPrefab);
	}
	
	private void SetPrefab(PRINOTRA.AssetBundleManager.RequestStatus status, AssetBundle bundle)
	{
		//if request had sucess
		if (bundle != null)
		{
			//try to load prefab
			_prefab = (bundle.LoadAsset(PrefabName, typeof(GameObject)) as GameObject);
			//set
			if (_prefab != null)
			{
				//instantiate prefab
				_prefabInstance = (GameObject.Instantiate(_prefab) as GameObject);
				//set parent
				_prefabInstance.transform.parent = transform;
				//set zero position
				_prefabInstance.transform.localPosition = Vector3.zero;
				//set zero rotation
				_prefabInstance.transform.localRotation = Quaternion.identity;
				//set scale
				_prefabInstance.transform.localScale = Vector3.one;
			}
			else
			{
				Debug.LogWarning ("Error loading prefab for bundle "+bundle.name);
			}
		}
		else
		{
		  	Debug.LogWarning ("Error loading asset bundle "+status);
		
		}
	}
	
}
