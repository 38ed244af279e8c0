/*
 * Builds a customisable character from a prefab and switches which mesh of each part type is
 * visible and what texture it shows. Start indexes the hide groups and runs TryLoadCharacter,
 * which waits for Config, instantiates the prefab under this object and indexes its renderers by
 * object name and by part type (the name's text before the first '-'). It then restores the saved
 * look from PlayerPrefs or picks parts at random, and starts the idle loop. Textures come from
 * serialized Texture2D fields or from remote images through ImageManager, whose pending count
 * gates readiness. Each change is recorded per part type in _characterConfig, which SaveConfig
 * serialises and ShowFromConfig replays; HideShowPartGroups runs after changes to apply the hide
 * groups.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using JsonFx.Json;

public class Character : MonoBehaviour {

    /// <summary>
    /// The six skin indices plus a nihao flag; GetSkinOptions fills every field, while
    /// SetSkinOptions(SkinOptions) applies only the six indices.
    /// </summary>
    public class SkinOptions
    {
        public int head;
        public int hair;
        public int skin;
        public int haircolor;
        public int beard;
        public int beardcolor;
        public bool nihao;
    }

	public bool DoOptimize = false;
	/// <summary>
	/// When true, TryLoadCharacter restores the look saved under ConfigPrefix; when false it shows
	/// a random part of every type.
	/// </summary>
	public bool DoLoadConfig = true;
	public GameObject CharacterPrefab;
	/// <summary>
	/// Clip looped by TryLoadCharacter and by the IdleAnimation coroutine between accents.
	/// </summary>
	public string IdleAnimationName = "home";
	/// <summary>
	/// Clips played now and then between idle loops; when empty, IdleAnimation plays the idle clip
	/// once and ends.
	/// </summary>
	public string[] IdleAnimationAccents;
    /// <summary>
    /// Only the shader of these materials is used: BuildCharacterDatabase makes a new material from
    /// it for every renderer.
    /// </summary>
    public Material DefaultShader;
    public Material BlitShader;
    public Material TransparentShader;

	public bool ClearCache = true;

	public string BundleName = string.Empty;

	/// <summary>
	/// Starting main texture of every part, and the texture put back when a remote part is hidden
	/// with unload on.
	/// </summary>
	public  Texture2D DefaultTexture;
	/// <summary>
	/// Decal for every part at load, on a hidden remote part, and on a head with no beard.
	/// </summary>
	public  Texture2D DefaultDecal;

    /// <summary>
    /// Used when a remote image request fails or when DoShowPart receives a null texture.
    /// </summary>
    public Texture2D RemoteDefaultTexture;

    public GameObject NiHaoHairPiece;
    public Texture2D NiHaoHeadTexture;

	/// <summary>
	/// Clone of CharacterPrefab parented under this object; LoadCharacter destroys and replaces it.
	/// </summary>
	private GameObject _character;
	private Animation _characterAnimation;
    /// <summary>
    /// False while loading and while remote textures are pending; ShowRemotePart's callback and
    /// TryLoadCharacter set it back to true.
    /// </summary>
    private bool _characterReady = false;
    /// <summary>
    /// Incremented once per image request in ShowRemotePart and decremented in that request's
    /// callback.
    /// </summary>
    private int _pendingRemoteTextures = 0;

    /// <summary>
    /// Keyed by Name, which is matched against enabled renderer names in HideShowPartGroups;
    /// HideParts and ShowParts are part types, not renderer names.
    /// </summary>
    [Serializable]
    public class HideGroup
    {
      public string Name;
      public string[] HideParts;
      public string[] ShowParts;
    }

    /// <summary>
    /// Pieza is the hair renderer's object name, or "hide" to hide all hair; Texturas is indexed by
    /// hair colour.
    /// </summary>
    [Serializable]
    public class Pelo
    {
        public string Pieza;
        public Texture2D[] Texturas;
    }

    /// <summary>
    /// Pieza is the head renderer name; TexturasPiel is indexed by skin value and Pelos by hair
    /// value.
    /// </summary>
    [Serializable]
    public class Cabeza
    {
        public string Pieza;
        public Texture2D[] TexturasPiel;
        public Pelo[] Pelos;
    }

    /// <summary>
    /// Beard textures indexed by beard colour.
    /// </summary>
    [Serializable]
    public class TexturasVello
    {
        public string Tipo;
        public Texture2D[] Texturas;
    }

    /// <summary>
    /// Pieza is matched against the head part name; Tipos is indexed by the beard value minus one.
    /// </summary>
    [Serializable]
    public class ConfigVello
    {
        public string Pieza;
        public TexturasVello[] Tipos;
    }

    public HideGroup[] HideGroups;
    /// <summary>
    /// Filled in Start from HideGroups; two groups with the same Name make Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, HideGroup> _hideGroupDict;

    public Cabeza[] Cabezas;
    public ConfigVello[] Vellos;
		
	public string ConfigPrefix;

    /// <summary>
    /// All renderers of one part type, keyed by the full object name of each.
    /// </summary>
    private class CharacterPartType
    {
        public Dictionary<string, Renderer> partList;
    }

    /// <summary>
    /// What a part type currently shows: whether the texture is remote, its name or image path, and
    /// its version, used to release the image and to save the look.
    /// </summary>
    [Serializable]
    private class ConfigEntry
    {
        public bool remote;
        public string material;
        public int version;
    }

    /// <summary>
    /// Shared by every instance and built on first use.
    /// </summary>
    static private Regex _texturaRegex = null;

    public class ItemDenomination
    {
        public string part;
        public string material;
        public string addendum;
        public string part_type;
    }
		
	/// <summary>
	/// Splits a texture or object name into part, material and addendum at '_'. Example:
	/// "textura-camisa-3_rojo_x" loses its prefix to become "camisa-3_rojo_x", giving part
	/// "camisa-3", material "rojo", addendum "x" and part_type "camisa". A name with no '_' becomes
	/// the whole part, with the other fields empty.
	/// </summary>
	public static ItemDenomination getItemDenomination(string material_name)
	{
        if (_texturaRegex == null)
        {
            // Anchored with '^', so only a prefix at the very start, followed by '-', is removed.
            _texturaRegex = new Regex("^(texturahd|textura)-");
        }
        material_name = _texturaRegex.Replace(material_name, string.Empty);
        string[] splitted = material_name.Split('_');
		ItemDenomination ret = new ItemDenomination()
		{
            part = splitted.Length > 0 ? splitted[0] : string.Empty,
            material = splitted.Length > 1 ? splitted[1] : string.Empty,
            addendum = splitted.Length > 2 ? splitted[2] : string.Empty
		};

        // Split always returns at least one element, so part_type is the text before the first '-'
        // ("pelo-2" gives "pelo"), or the whole part if it has no '-'.
        ret.part_type = ret.part.Split('-')[0];

		return ret;
	}

    public bool IsCharacterReady
    {
        get
        {
            return _characterReady;
        }
    }

    /// <summary>
    /// Stays false after TryLoadCharacter finishes until every requested remote texture has called
    /// back.
    /// </summary>
    public bool IsReadyAndTexturesLoaded
    {
        get
        {
            return _characterReady && _pendingRemoteTextures <= 0;
        }
    }

	public GameObject MyCharacter { get { return _character; } }
	
	private int _selectedSkin;
    private int _selectedHead;
    private int _selectedHair;
    private int _selectedBeard;
    private int _selectedHairColor;
    private int _selectedBeardColor;
    private bool _selectedNiHao = false;

    private GameObject _nihaoObj;

    /// <summary>
    /// Clamps into the range of SkinTextures, so 5 with three textures gives 2; with an empty array
    /// Min yields -1, Max raises it to 0 and no texture is applied.
    /// </summary>
    public void SetSkinType(int type)
    {
		_selectedSkin = Mathf.Max(0,Mathf.Min(type, SkinTextures.Length - 1));
        if (SkinTextures.Length>0)
        {
			SetSkinTexture(SkinTextures[_selectedSkin]);
        }
    }
	
    /// <summary>
    /// Part type to its renderers; rebuilt by BuildCharacterDatabase and read by the show, hide and
    /// random methods.
    /// </summary>
    private Dictionary<string, CharacterPartType> _partDatabase;

    /// <summary>
    /// Files the renderer named name under its part type, creating the type's entry on first sight.
    /// The renderer is looked up by the parsed part, the text before any '_', while the list key is
    /// the full name. A repeated full name within one type makes partList.Add throw.
    /// </summary>
    private void AddPartEntry(string name)
    {
        ItemDenomination part = getItemDenomination(name);
        if (!string.IsNullOrEmpty(part.part))
        {
            string part_name = part.part;
            string part_type = part.part_type;
            CharacterPartType partcat = null;
            if (!_partDatabase.TryGetValue(part_type, out partcat))
            {
                partcat = new CharacterPartType();
                partcat.partList = new Dictionary<string, Renderer>();
                _partDatabase.Add(part_type, partcat);
            }

            Renderer characterpart = null;
            if (_characterParts.TryGetValue(part_name, out characterpart))
            {
                if (characterpart != null)
                {
                    partcat.partList.Add(name, characterpart);
                }
            }
            else
            {
                PRINOTRADebug.LogError("AddPartEntry: Could not add part " + part_name + " renderer not found for config "+ConfigPrefix);
            }
        }
        else
        {
            PRINOTRADebug.LogError("Invalid material entry name !" + name);
        }
    }

    /// <summary>
    /// Only the renderer named "pelo-2" gets the transparent material's shader; every other part
    /// gets DefaultShader's.
    /// </summary>
    private Material GetShaderForPart(string partname)
    {
        if (partname == "pelo-2")
        {
            return TransparentShader;
        }
        return DefaultShader;        
    }

    /// <summary>
    /// Needs a shader with a "_DecalTex" texture property.
    /// </summary>
    private void SetDecal(Material mat, Texture2D decal)
    {        
        mat.SetTexture("_DecalTex", decal);
    }

    /// <summary>
    /// Renderer names that SetSkinTexture retextures with the chosen skin.
    /// </summary>
    public string[] SkinParts = new string[] { "manos-1", "brazosenteros-1", "mangas-1", "muslos-1" };
    /// <summary>
    /// Object name to renderer; a later renderer with the same name replaces an earlier one here.
    /// </summary>
    private Dictionary<string, Renderer> _characterParts;
	
	/// <summary>
	/// Must run after _character is set. It gives each renderer a material of its own, with the
	/// default texture and decal, then indexes it by name and by part type.
	/// </summary>
	public void BuildCharacterDatabase()
	{
        _characterParts = new Dictionary<string,Renderer>();
        _partDatabase = new Dictionary<string, CharacterPartType>();
        Renderer[] Renderers = _character.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in Renderers)
		{
			string materialname = rend.gameObject.name;

            Material material_shader = GetShaderForPart(rend.name);

            // A new material per renderer, so later texture and decal changes affect that part
            // only.
            rend.material = new Material(material_shader.shader);
            rend.material.mainTexture = DefaultTexture;
            SetDecal(rend.material, DefaultDecal);
            _characterParts[materialname] = rend;
			AddPartEntry(materialname);
		}
	}

    /// <summary>
    /// Always instantiates and activates a new copy of CharacterPrefab; nothing is reused.
    /// </summary>
    private GameObject GetFromCache()
    {
        GameObject chari = null;
 
        chari = (GameObject)GameObject.Instantiate(CharacterPrefab);
        chari.name = CharacterPrefab.name;
        chari.SetActive(true);
  
        return chari;
    }

    /// <summary>
    /// Replaces any previous instance, places the new one at this object's origin with identity
    /// rotation and unit scale, and reindexes its renderers.
    /// </summary>
    public void LoadCharacter()
    {

        if (_character != null)
        {
            GameObject.Destroy(_character);
        }

        _character = GetFromCache();
			
        _characterAnimation = _character.GetComponent<Animation>();
			
        _character.transform.parent = this.transform;
        _character.transform.localPosition = Vector3.zero;
        _character.transform.localScale = Vector3.one;
        _character.transform.localRotation = Quaternion.identity;

		BuildCharacterDatabase();	
	}
	
    /// <summary>
    /// Disables renderers only; _characterConfig and textures are left unchanged.
    /// </summary>
    public void HideAllParts()
    {
		foreach (Renderer renderer in _characterParts.Values)
        {
            renderer.enabled = false;
        }		
    }

    /// <summary>
    /// Disables every enabled renderer of the type. With unload on, a type whose recorded entry is
    /// remote also gets its default texture and decal back, and its image is released by the
    /// recorded name and version. HideShowPartGroups passes unload false so a hidden texture is
    /// kept. The type's config entry is not removed.
    /// </summary>
    public void HidePartType(string type, bool unload=true)
    {
		if (string.IsNullOrEmpty(type))
		{
            PRINOTRADebug.LogWarning("HydePartType: null or empty part !. unload old:  " + unload);
            return;
		}
		
        if (_partDatabase==null)
        {
            PRINOTRADebug.LogWarning("Character:HidePartType: partDatabase is null for part" + type);
            return;
        }

		CharacterPartType parttype;
		if (_partDatabase.TryGetValue(type, out parttype))
		{
            if (parttype.partList == null)
            {
                PRINOTRADebug.LogWarning("Character:HidePartType: partList is null for type " + type);
                return;
            }
			foreach (Renderer renderer in parttype.partList.Values)
			{
				if (renderer != null && renderer.enabled)
				{
                    ConfigEntry entry = null;
                    // The entry is per type, so each enabled renderer of the type reads the same
                    // one; DoShowPart normally leaves at most one enabled.
                    if (_characterConfig != null && _characterConfig.TryGetValue(type, out entry))
                    {
                        if (entry != null && entry.remote && unload)
                        {
                            if (renderer.material != null)
                            {
                                renderer.material.mainTexture = DefaultTexture;
                                SetDecal(renderer.material, DefaultDecal);
                                ImageManager.Instance.ReleaseImage(entry.material, entry.version);
                            }
                        }
                    }
                    
                    renderer.enabled = false;
				}
			}
			return;	
		}
        Debug.LogWarning("HidePartType: Type not found " + type);
    }

    /// <summary>
    /// The renderer is chosen from texture_name: DoShowPart(string, string) parses the part out of
    /// it.
    /// </summary>
    public void ShowPart(string part_type, string texture_name, bool hide_groups)
    {
        DoShowPart(part_type, texture_name);
        if (hide_groups)
        {
            HideShowPartGroups();
        }
    }

    /// <summary>
    /// The texture's own name is recorded as the material, with remote false and version 0.
    /// </summary>
    public void ShowPart(string part, Texture2D texture, bool hide_groups)
    {
        DoShowPart(part, texture, false, 0, (texture!=null)? texture.name : string.Empty);
        if (hide_groups)
        {
            HideShowPartGroups();
        }
    }
	
    /// <summary>
    /// Raises the pending count and clears readiness before requesting the image. The callback
    /// lowers the count and shows the image, or RemoteDefaultTexture on failure. When the count
    /// reaches zero it sets readiness and applies the hide groups. Example: ShowFromEquipoInMatch
    /// makes five requests, so readiness returns only after the fifth callback. With an empty image
    /// or cdn, only a warning is logged and the count is unchanged.
    /// </summary>
    public void ShowRemotePart(string part, string cdn, string image, int version)
    {
        if (!string.IsNullOrEmpty(image) && !string.IsNullOrEmpty(cdn))
        {
            _pendingRemoteTextures++;
            _characterReady = false;
            ImageManager.Instance.RequestImage(cdn, image, version, true, true, new ImageManager.ImageRequestCallback((status, texture) =>
            {
                _pendingRemoteTextures--;
                if (status == ImageManager.RequestStatus.DONE || status == ImageManager.RequestStatus.DONE_CACHED)
                {
                    DoShowPart(part, texture, true, version, image);
                    if (_pendingRemoteTextures <= 0)
                    {
                        _characterReady = true;
                        HideShowPartGroups();
                    }
                }
                else
                {
					DoShowPart(part, RemoteDefaultTexture, true, version, image);
                    if (_pendingRemoteTextures <= 0)
                    {
                        _characterReady = true;
                        HideShowPartGroups();
                    }
                    PRINOTRADebug.LogWarning("Character:SetRemoteTexture: Could not set part: " + part + " cdn: " + cdn + " image: " + image + " version: " + version);
                }
            }));
        }
        else
        {
            PRINOTRADebug.LogWarning("Character:SetRemoteTexture: empty image or cdn !");
        }
    }

    /// <summary>
    /// Sets only the main texture of each skin part it finds; it neither enables them nor records
    /// them in _characterConfig.
    /// </summary>
    public void SetSkinTexture(Texture2D texture)
    {
		foreach(string skinpart_name in SkinParts)
		{
			Renderer rend = null;
			if (_characterParts.TryGetValue(skinpart_name, out rend))
			{
				if ( rend != null)
				{
				    rend.material.mainTexture = texture;
				}
			}
		}
    }

    /// <summary>
    /// Enables every renderer of the type without touching textures or _characterConfig.
    /// </summary>
    public void ShowPartType(string type)
    {
		CharacterPartType parttype;
		if (_partDatabase.TryGetValue(type, out parttype))
		{			
			foreach(Renderer renderer in parttype.partList.Values)
			{
				if (renderer !=null)
				{
					renderer.enabled = true;
				}
			}
			return;	
		}
        Debug.LogWarning("ShowPartType: Type not found " + type);
    }

    /// <summary>
    /// Returns DefaultTexture whatever the name, so the null check in DoShowPart(string, string)
    /// passes whenever DefaultTexture is assigned.
    /// </summary>
    private Texture2D GetMaterialTexture(string part_material)
    {
		return DefaultTexture;
    }

    /// <summary>
    /// The shown renderer is the part parsed from texture_name, and the full texture_name is
    /// recorded as the material.
    /// </summary>
    private void DoShowPart(string part, string texture_name)
    {
        Texture2D texture = GetMaterialTexture(texture_name);
        if (texture != null)
        {
            ItemDenomination it = getItemDenomination(texture_name);
            DoShowPart(it.part, texture, false, 0, texture_name);
        }
    }

	/// <summary>
	/// Makes part the only visible renderer of its type with the given texture, and records the
	/// choice under the type. Example: part "botas-2" hides every "botas" renderer, then enables
	/// "botas-2" and stores its entry under "botas".
	/// </summary>
	private void DoShowPart(string part, Texture2D texture, bool remote, int version, string texturename)
	{
        if (string.IsNullOrEmpty(part))
        {
            PRINOTRADebug.LogWarning("DoShowPart(Texture): Empty or null par for name " + texturename);
            return;
        }


        if (texture == null)
        {
            PRINOTRADebug.LogWarning("DoShowPart(Texture): Null texture for name " + texturename + " using default ");
            texture = RemoteDefaultTexture;
        }

        string parttype = part.Split('-')[0];

		// Hiding before the entry is overwritten lets HidePartType read and release the previous
		// remote image instead of the new one.
		HidePartType(parttype);

		Renderer rend = null;
        if (_characterParts.TryGetValue(part, out rend))
		{		
			if (rend !=null)
			{
				rend.enabled = true;
				rend.material.mainTexture = texture;
                // Written only when the renderer exists, so a missing part leaves the previous
                // entry in place.
                _characterConfig[parttype] = new ConfigEntry() { remote = remote, material = texturename, version = version };
			}
			else
			{
				Debug.LogWarning("DoShowPart(Texture) " + part + " null renderer ");
			}
		}
		else
		{
			Debug.LogWarning("DoShowPart(Texture): Part " + part + " not found");
		}
	}

    /// <summary>
    /// Picks a random renderer name per type; DoShowPart writes only _characterConfig and
    /// renderers, so iterating _partDatabase here is not disturbed.
    /// </summary>
    public void ShowRandom()
    {
        foreach (KeyValuePair<string, CharacterPartType> kvp in _partDatabase)
        {
            List<string> keys = new List<string>(kvp.Value.partList.Keys);
            string partname = keys[UnityEngine.Random.Range(0, keys.Count)];
            DoShowPart(kvp.Key, partname);
        }

        HideShowPartGroups();
    }

    public void SetSkinOptions(int cabeza, int pelo, int piel, int colorpelo, int barba, int colorbarba)
    {
		SetSkinOptionsInternal(cabeza, pelo, piel, colorpelo, barba, colorbarba);
    }

    /// <summary>
    /// Ignored until IsCharacterReady, so calls during loading or while remote textures are pending
    /// are dropped; the nihao flag is not applied.
    /// </summary>
    public void SetSkinOptions(Character.SkinOptions opts)
    {
        if (opts != null)
        {
            if (IsCharacterReady)
            {
                SetSkinOptions(opts.head, opts.hair, opts.skin, opts.haircolor, opts.beard, opts.beardcolor);
            }
        }
    }

    /// <summary>
    /// First entry whose Pieza equals the head part, or null.
    /// </summary>
    private ConfigVello GetVelloConfig(string headpart)
    {
        foreach(ConfigVello vello in Vellos)
        {
            if (vello.Pieza == headpart)
            {
                return vello;
            }
        }

        return null;
    }

    /// <summary>
    /// A value of 0 or a head with no beard config resets the decal. Otherwise the type index is
    /// barba - 1, capped at NumBeards, and the colour is clamped to 0..NumColorBeards. Example:
    /// barba 2 and colour 1 use Tipos[1].Texturas[1]. A null texture leaves the current decal in
    /// place.
    /// </summary>
    private void SetBeardOptions(string headpart, int barba, int color)
    {
        Renderer rend = null;
        if (_characterParts.TryGetValue(headpart, out rend))
        {
            if (rend != null)
            {
                ConfigVello vello = GetVelloConfig(headpart);
                if (vello == null || barba <= 0)
                {
                    SetDecal(rend.material, DefaultDecal);
                }
                else
                {
                    int beardpartcount = barba - 1;
                    beardpartcount = Mathf.Min(beardpartcount, NumBeards);
					color = Mathf.Clamp(color, 0, NumColorBeards);
                    Texture2D texbeard = vello.Tipos[beardpartcount].Texturas[color];
            
                    if (texbeard != null)
                    {
                        SetDecal(rend.material, texbeard);
                    }
                }
            }
        }
        else
        {
            Debug.LogWarning("Charcter:SetBeardOptions No render component for  part " + headpart);
        }
    }

	/// <summary>
	/// Negative inputs are raised to 0, then head, hair, hair colour and skin are checked in that
	/// order. Each failure logs and returns: a bad skin value returns after the hair has already
	/// changed and before the selection fields are updated.
	/// </summary>
	public void SetSkinOptionsInternal(int cabeza, int pelo, int piel, int colorpelo, int barba, int colorbarba)
	{
        cabeza = Mathf.Max(0, cabeza);
        pelo = Mathf.Max(0, pelo);
        piel = Mathf.Max(0, piel);
        colorpelo = Mathf.Max(0,colorpelo);
        barba = Mathf.Max(0,barba);
		colorbarba = Mathf.Max(0, colorbarba);

        if (cabeza >= Cabezas.Length)
        {
            PRINOTRADebug.LogError("Character:SetSkinOptions: Cabeza invalida " + cabeza);
            return;
        }

        Cabeza cfg_cabeza = Cabezas[cabeza];

        if (pelo >= cfg_cabeza.Pelos.Length)
        {
            PRINOTRADebug.LogError("Character:SetSkinOptions: Pelo Invalido " + pelo);           
            return;
        }
        
        Pelo cfg_pelo = cfg_cabeza.Pelos[pelo];
        string headpartname = cfg_cabeza.Pieza;
        string hairpartname = cfg_pelo.Pieza;

        // A hair entry named "hide" hides every hair renderer instead of showing one.
        if (hairpartname == "hide")
        {
            HidePartType("pelo");
        }
        else
        {
            if (colorpelo >= cfg_pelo.Texturas.Length)
            {
                PRINOTRADebug.LogError("Character:SetSkinOptions: Color Pelo Invalido " + colorpelo);
                return;
            }
            // Hide groups are deferred until all parts are set, then applied once below.
            ShowPart(hairpartname, cfg_pelo.Texturas[colorpelo], false);
        }

        if (piel >= cfg_cabeza.TexturasPiel.Length)
        {
            PRINOTRADebug.LogError("Character:SetSkinOptions: Color Piel Invalido " + piel);
            return;
        }       

        ShowPart(headpartname, cfg_cabeza.TexturasPiel[piel], false);
        SetBeardOptions(headpartname, barba, colorbarba);

        // The selection is stored only after every check passes; SetSkinType then clamps
        // _selectedSkin to SkinTextures and applies that texture to the skin parts.
        _selectedSkin = piel;
        _selectedHead = cabeza;
        _selectedHair = pelo;
        _selectedHairColor = colorpelo;
        _selectedBeard = barba;
        _selectedBeardColor = colorbarba;

        SetSkinType(piel);

        HideShowPartGroups();



        // Any NiHao hair piece is hidden; ShowNiHao calls this first and reactivates it
        // afterwards.
        if (_nihaoObj != null)
        {
            _nihaoObj.SetActive(false);
        }
	}
	
    /// <summary>
    /// Range excludes the upper bound, so the head is 0..NumHeads-1; a beard of 0 means no beard,
    /// and the beard colour copies the hair colour.
    /// </summary>
    public void ShowRandomSkin()
    {
        int rcabeza = UnityEngine.Random.Range(0, NumHeads);
        int rhair = UnityEngine.Random.Range(0, NumHairs);
        int rskin = UnityEngine.Random.Range(0, SkinTextures.Length);
        int rhaircolor = UnityEngine.Random.Range(0, NumColorHairs);
        int rbeard = UnityEngine.Random.Range(0, NumBeards);
        int rbeardcolor = rhaircolor;

        SetSkinOptions(rcabeza, rhair, rskin, rhaircolor, rbeard, rbeardcolor);
    }
    
    /// <summary>
    /// Returns the last successfully applied indices, with skin as clamped by SetSkinType.
    /// </summary>
    public SkinOptions GetSkinOptions()
    {
        return new SkinOptions()
        {
            head = _selectedHead,
            hair = _selectedHair,
            skin = _selectedSkin,
            haircolor = _selectedHairColor,
            beard = _selectedBeard,
            beardcolor = _selectedBeardColor,
            nihao = _selectedNiHao
        };
    }

    /// <summary>
    /// Reseeds Unity's global random generator, so the same seed and the same part database give
    /// the same parts and skin; this also changes the sequence seen by all other users of
    /// UnityEngine.Random.
    /// </summary>
    public void ShowRandomWithSkin(int seed)
    {
        
        UnityEngine.Random.seed = seed;

        foreach (KeyValuePair<string, CharacterPartType> kvp in _partDatabase)
        {
            List<string> keys = new List<string>(kvp.Value.partList.Keys);
            string partname = keys[UnityEngine.Random.Range(0, keys.Count)];
            DoShowPart(kvp.Key, partname);
        }

        int rcabeza = UnityEngine.Random.Range(0, NumHeads);
        int rhair = UnityEngine.Random.Range(0, NumHairs);
        int rskin = UnityEngine.Random.Range(0, SkinTextures.Length);
        int rhaircolor = UnityEngine.Random.Range(0, NumColorHairs);
        int rbeard = UnityEngine.Random.Range(0, NumBeards);
        int rbeardcolor = UnityEngine.Random.Range(0, NumColorBeards);

		SetSkinOptions(rcabeza, rhair, rskin, rhaircolor, rbeard, rbeardcolor);

        HideShowPartGroups();
    }

    /// <summary>
    /// Upper bounds for random picks and caps for beard indices; they are not checked against
    /// Cabezas or Vellos, but an out-of-range head or hair is rejected by SetSkinOptionsInternal.
    /// </summary>
    public int NumHeads = 4;
    public int NumHairs = 3;
    public	int NumColorHairs = 3;
    public int NumBeards = 4;
    public	int NumColorBeards = 3;
    
    public Texture2D[] SkinTextures;
	
    /// <summary>
    /// Applies a fixed set of skin options, then attaches the hair piece and the special head
    /// texture. The order matters, because SetSkinOptions deactivates _nihaoObj and sets the head
    /// texture, both of which would otherwise undo this.
    /// </summary>
    public void ShowNiHao()
    {
        SetSkinOptions(3, 0, 2, 3, 0, 3);
        
        if (_nihaoObj == null)
        {
            _nihaoObj = (GameObject)GameObject.Instantiate(NiHaoHairPiece);
            if (_nihaoObj != null)
            {
                // When the bone path is not found, the piece stays where it was instantiated and
                // is not parented to the head.
                Transform headbone = _character.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head");
                if (headbone != null)
                {
                    _nihaoObj.SetActive(true);
                    _nihaoObj.transform.parent = headbone;
                    _nihaoObj.transform.localPosition = Vector3.zero;
                    _nihaoObj.transform.localScale = Vector3.one;
                    _nihaoObj.transform.localRotation = Quaternion.Euler(-90f, 90f, 0f);
                }
                else
                {
                    Debug.LogWarning("ShowNihao: Could not find head bone!");
                }
            }
        }
        else
        {
            _nihaoObj.SetActive(true);
        }

        // Overrides the skin texture the head just got from SetSkinOptions.
        ShowPart("cabeza-4", NiHaoHeadTexture, false);
        HideShowPartGroups();
    }

    /// <summary>
    /// Picks a random renderer name of the type and shows it, applying hide groups even when the
    /// type is unknown.
    /// </summary>
    public void ShowRandomPart(string part_name)
    {
        CharacterPartType part;
        if (_partDatabase.TryGetValue(part_name, out part))
        {
            List<string> keys = new List<string>(part.partList.Keys);
            string selpartname = keys[UnityEngine.Random.Range(0, keys.Count)];
            DoShowPart(part_name, selpartname);
        }
        else
        {
            Debug.LogWarning("ShowRandomPart: Part type not found " + part_name);
        }
        HideShowPartGroups();
    }

    /// <summary>
    /// Receives the category, all renderer names of that type in the list's order, and the index of
    /// the one currently recorded.
    /// </summary>
    public delegate void PartIndexCallback(string part_cat, string[] mat_array, int index);

    /// <summary>
    /// Finds the recorded material among the type's renderer names. A match needs the recorded name
    /// to equal a renderer name, as it does for parts shown through DoShowPart(string, string);
    /// otherwise only a warning is logged.
    /// </summary>
    public void WithPartIndex(string part_cat, PartIndexCallback callback)
    {
        Character.ConfigEntry cfg;
        if (_characterConfig.TryGetValue(part_cat, out cfg))
        {
            Character.CharacterPartType part;
            if (_partDatabase.TryGetValue(part_cat, out part))
            {
                string[] mat_arr = new string[part.partList.Count];
                part.partList.Keys.CopyTo(mat_arr, 0);
                int sel_index = -1;
                for (int index = 0; index < mat_arr.Length; index++)
                {
                    if (cfg != null && mat_arr[index].CompareTo(cfg.material) == 0)
                    {
                        sel_index = index;
                        break;
                    }
                }

                if (sel_index >= 0)
                {
                    if (callback != null)
                    {
                        callback(part_cat, mat_arr, sel_index);
                    }
                    else
                    {
                        PRINOTRADebug.LogError("WithPartIndex: No callback supplied !");
                    }
                }
                else
                {
                    Debug.LogWarning("WithPartIndex: Unknow part spec " + cfg);
                }
            }
            else
            {
                Debug.LogWarning("WithPartIndex: Unknow part type " + part_cat);
            }
        }
        else
        {
            Debug.LogWarning("WithPartIndex: Unknow part type : " + part_cat);
        }
    }


    /// <summary>
    /// One entry per recorded part type, including hair and head, which the saved string leaves
    /// out.
    /// </summary>
    public Character.ItemDenomination[] GetCurrentItemDenominations()
    {
        List<Character.ItemDenomination> activeparts = new List<Character.ItemDenomination>();
        foreach (Character.ConfigEntry value in _characterConfig.Values)
        {
            activeparts.Add(getItemDenomination(value.material));
        }
        return activeparts.ToArray();
    }
	
	/// <summary>
	/// For each renderer that is enabled when its turn comes, a hide group with its name hides that
	/// group's HideParts types (keeping their textures) and enables its ShowParts types. Renderers
	/// hidden earlier in the same pass are skipped, so the result depends on renderer order.
	/// </summary>
	public void HideShowPartGroups()
	{
		HideGroup pel2 = null;
        if (_character != null && _character.GetComponentsInChildren<Renderer>()!=null)
        {
            foreach (Renderer rend in _character.GetComponentsInChildren<Renderer>())
			{
                if (rend != null && rend.enabled)
				{
				    if (_hideGroupDict.TryGetValue(rend.name, out pel2))
				    {
						for (int hp=0;hp< pel2.HideParts.Length;hp++)
						{
						    HidePartType(pel2.HideParts[hp], false);
						}
						for (int sp=0;sp< pel2.ShowParts.Length;sp++)
						{
						    ShowPartType(pel2.ShowParts[sp]);
						}
					}
				}
			}
		}
	}
	
    public string GetConfigString()
    {
		return GetConfigString(_characterConfig);
    }

    /// <summary>
    /// Works on a copy, so removing hair and head leaves the live config intact; those two are
    /// saved as skin indices instead. A serialisation error gives an empty string.
    /// </summary>
    private string GetConfigString(Dictionary<string, ConfigEntry> config)
    {        
        string _serialized = string.Empty;
        Dictionary<string, ConfigEntry> srlz = new Dictionary<string, ConfigEntry>(config);
        srlz.Remove("pelo");
        srlz.Remove("cabeza");

        try
        {
		    string ret = JsonWriter.Serialize(srlz);
			_serialized = ret;
        }
        catch (Exception ex)
        {
            PRINOTRADebug.LogWarning("Character:GetConfigString: " + ex.Message);
        }
        return _serialized;
    }
	
	/// <summary>
	/// A category without a case leaves the slot name empty; the slot name is used only in warning
	/// messages.
	/// </summary>
	public void ShowItem(Item it)
	{
		string typeslot = string.Empty;
        switch (it.GetCategoria())
        {
            case EInventarioSlot.Balon:
                typeslot = "balon";
                break;
            case EInventarioSlot.Botas:
                typeslot = "botas";
                break;
            case EInventarioSlot.Camiseta:
                typeslot = "camisa";
                break;
            case EInventarioSlot.Medias:
                typeslot = "medias";
                break;
            case EInventarioSlot.Pantalon:
                typeslot = "pantalon";
                break;
            case EInventarioSlot.Amuleto:
                typeslot = "amuleto";
                break;
        }
		ShowItem(it, typeslot);
	}

    /// <summary>
    /// The part comes from the item's texture path via getItemDenomination, and the image is
    /// fetched from cdn.
    /// </summary>
    public void ShowItem(Item it, string type, string cdn)
    {
        if (it != null)
        {
            if (it.textura != null)
            {
                ItemDenomination itemin = getItemDenomination(it.textura.ruta);

				ShowRemotePart(itemin.part, cdn, it.textura.ruta, it.textura.version);
            }
            else
            {
                Debug.LogWarning("ShowItem: No texture for item " + it.nombre);
            }
        }
        else
        {
            Debug.LogWarning("ShowItem: null item for " + type);
        }
    }

	public void ShowItem(Item it, string type)
	{
		ShowItem(it, type, Config.CDN);
	}

    /// <summary>
    /// Refuses while any remote texture is pending, so a new outfit does not overlap one still
    /// loading; shows shirt, boots, socks and shorts.
    /// </summary>
    public void ShowFromEquipo(Equipo equipo, string cdn)
	{
        if (_pendingRemoteTextures <= 0)
        {
	        if (equipo != null)
	        {
	            ShowItem(equipo.camiseta, "camiseta", cdn);
	
	            ShowItem(equipo.botas, "botas", cdn);
	
		        ShowItem(equipo.medias, "medias", cdn);
	
	            ShowItem(equipo.pantalon, "pantalon", cdn);
	        }
        }
		else
		{
			Debug.LogWarning("ShowFromEquipoInMatch: Already setting texture from equipment! pending "+_pendingRemoteTextures);
		}
    }

	/// <summary>
	/// Same as ShowFromEquipo, with the ball added.
	/// </summary>
	public void ShowFromEquipoInMatch(Equipo equipo, string cdn)
	{
		if (_pendingRemoteTextures <= 0)
        {
			if (equipo != null)
			{
				ShowItem(equipo.camiseta, "camiseta", cdn);
				ShowItem(equipo.botas, "botas", cdn);
				ShowItem(equipo.medias, "medias", cdn);
				ShowItem(equipo.pantalon, "pantalon", cdn);
				ShowItem(equipo.balon, "balon", cdn);
			}
		}
		else
		{
			Debug.LogWarning("ShowFromEquipo: Already setting texture from equipment! pending "+_pendingRemoteTextures);
		}
	}

	public void ShowFromEquipoInMatch(Equipo equipo)
	{
		ShowFromEquipoInMatch(equipo, Config.CDN);
	}


    public void ShowFromEquipo(Equipo equipo)
    {
		ShowFromEquipo(equipo, Config.CDN);
    }

    /// <summary>
    /// First reads JSON mapping each part type to an entry. Remote entries are requested from
    /// Config.CDN, and local ones are shown by the part parsed from their material, not by the key.
    /// Groups and skin are applied afterwards. A null result returns false. Any exception falls
    /// back to the pipe format.
    /// </summary>
    public bool ShowFromConfig(string cfg)
    {
        bool success = false;
        try
        {
            Dictionary<string, ConfigEntry> cfgcfg = JsonReader.Deserialize<Dictionary<string, ConfigEntry>>(cfg);
            if (cfgcfg != null)
            {
                foreach (KeyValuePair<string,ConfigEntry> kvp in cfgcfg)
                {
                    string part = kvp.Key;
                    ConfigEntry str = kvp.Value;
                    if (str.remote)
                    {
                        Character.ItemDenomination itemm = Character.getItemDenomination(str.material);
                        ShowRemotePart(itemm.part, Config.CDN, str.material, str.version);
                    }
                    else
                    {
                        DoShowPart(part, str.material);
                    }
                }
                success = true;
                HideShowPartGroups();
				SetSkinType(_selectedSkin);
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Character:ShowFromConfig: Error " + ex.Message + " will use old method ");
            // Records of four fields start at index 1: type, remote flag, version, texture name.
            // Example: "h|botas|false|0|botas-2" gives DoShowPart("botas", "botas-2"). This path
            // does not apply hide groups or the skin.
            string[] partmatarray = cfg.Split('|');
            if (partmatarray.Length > 0)
            {
                for (int _mi = 1; _mi < partmatarray.Length; _mi += 4)
                {
                    Character.ItemDenomination itemm = Character.getItemDenomination(partmatarray[_mi + 3]);
                    switch (partmatarray[_mi + 1].ToLower())
                    {
                        case "true":
                            ShowRemotePart(itemm.part, Config.CDN, partmatarray[_mi + 3], int.Parse(partmatarray[_mi + 2]));
                            break;
                        case "false":
                            DoShowPart(partmatarray[_mi + 0], partmatarray[_mi + 3]);
                            break;
                    }
                }
                success = true;
            }
            else
            {
                Debug.LogWarning("Character:ShowFromConfig: Old method did not work !");
                success = false;
            }
        }
        return success;
    }
    /// <summary>
    /// Resets every part's main texture to DefaultTexture, leaving visibility and _characterConfig
    /// unchanged.
    /// </summary>
    public void SetOverrideMaterial()
	{
        foreach (Renderer renderer in _characterParts.Values)
		{
			renderer.material.mainTexture = DefaultTexture;
		}
	}
	
    /// <summary>
    /// Sets the wrap mode, optionally jumps to a random point, sets every state's speed, then plays
    /// or cross-fades while stopping other clips. Returns seconds per pass, length over speed: a 2
    /// s clip at speed 2 returns 1. Returns 0 with no Animation or clip.
    /// </summary>
    public float PlayAnimation(string anim, bool loop, float cross_time = 0f, float animationSpeedup = 1f, bool random_start = false)
    {
        if (_characterAnimation != null)
        {
            AnimationClip clip = _characterAnimation.GetClip(anim);
            if (clip != null)
            {
                WrapMode wrap = WrapMode.Once;

                if (loop)
                {
                    wrap = WrapMode.Loop;
                }

                _characterAnimation[anim].wrapMode = wrap;

                if (random_start)
                {
                    _characterAnimation[anim].normalizedTime = UnityEngine.Random.Range(0f, 1f);
                }

                foreach (AnimationState state in _characterAnimation)
                {
                    state.speed = animationSpeedup;
                }
                if (cross_time <= 0f)
                {
                    _characterAnimation.Play(anim, PlayMode.StopAll);
                }
                else
                {
                    _characterAnimation.CrossFade(anim, cross_time, PlayMode.StopAll);
                }

                return _characterAnimation[anim].length / _characterAnimation[anim].speed;
            }
            else
            {
                Debug.LogWarning("PlayAnimation: animation not found: " + anim);
            }
        }
        return 0f;
    }

    /// <summary>
    /// Cross-fades over 0.01 s without resetting the clip's time, so it carries on from the current
    /// state.
    /// </summary>
    public void ResumeAnimation(string anim, bool loop)
    {
        if (_characterAnimation != null)
        {
            AnimationClip clip = _characterAnimation.GetClip(anim);
            if (clip != null)
            {
                WrapMode wrap = WrapMode.Once;

                if (loop)
                {
                    wrap = WrapMode.Loop;
                }

                clip.wrapMode = wrap;
                _characterAnimation.CrossFade(anim, 0.01f, PlayMode.StopAll);
            }
            else
            {
                Debug.LogWarning("ResumeAnim: animation not found: " + anim);
            }
        }
        else
        {
            Debug.LogWarning("ResumeAnimation: current character does not support animations");
        }
    }

    public void StopAllAnims()
    {
        if (_characterAnimation)
        {
            _characterAnimation.Stop();
        }

    }

    public void StopAnim(string anim)
    {
        if (_characterAnimation)
        {
            AnimationClip clip = _characterAnimation.GetClip(anim);
			if (clip != null)
			{
                _characterAnimation.Stop(anim);
			}
			else
			{
				Debug.LogWarning("StopAnim: anim does not exists: "+anim);
			}
            
        }
    }

    /// <summary>
    /// False when the character has no Animation component.
    /// </summary>
    public bool IsPlaying()
    {
        if (_characterAnimation)
        {
            return _characterAnimation.isPlaying;
        }
        return false;
    }

    public bool IsPlaying(string anim)
    {
        if (_characterAnimation)
        {
            AnimationClip clip = _characterAnimation.GetClip(anim);
            if (clip != null)
            {
                return _characterAnimation.IsPlaying(anim);
            }
            return false;
        }
        return false;
    }



    /// <summary>
    /// Coroutines started by name can only be stopped by name, hence the string form here and in
    /// GoIdle.
    /// </summary>
    public void StopIdle()
    {
        StopCoroutine("IdleAnimation");
        StopAllAnims();
    }

    /// <summary>
    /// Stopping first ensures only one idle loop runs.
    /// </summary>
    public void GoIdle()
    {
        StopCoroutine("IdleAnimation");
        StartCoroutine("IdleAnimation");
    }

    /// <summary>
    /// Picks an accent, and if it is not already playing, pauses the idle loop, cross-fades in over
    /// 0.5 s, and waits until 0.5 s before the clip ends so the idle cross-fade overlaps its tail.
    /// If the accent is already playing, nothing changes.
    /// </summary>
    private IEnumerator RandomAccent()
    {
        string anim_accent = IdleAnimationAccents[UnityEngine.Random.Range(0, IdleAnimationAccents.Length)];

        if (!IsPlaying(anim_accent))
        {
            StopCoroutine("IdleAnimation");
            Debug.Log("Playing accent "+anim_accent);
            float len = _characterAnimation[anim_accent].length;
            PlayAnimation(anim_accent, false, 0.5f, 1f, false);
            yield return new WaitForSeconds(len - 0.5f);
            StartCoroutine("IdleAnimation");
        }
    }

    public void PlayRandomAccent()
    {
        StopCoroutine("RandomAccent");
        StartCoroutine("RandomAccent");
    }

    /// <summary>
    /// Merges every enabled skinned mesh into one SkinnedMeshRenderer on the character root and
    /// disables the originals. Detaching from the parent first puts the root at the world origin
    /// while meshes and bind poses are combined. DetachChildren releases all children of that
    /// parent, not only the character.
    /// </summary>
    private void Optimize()
    {
        if (_character.transform.parent)
        {
            _character.transform.parent.DetachChildren();
        }
        _character.transform.position = Vector3.zero;
        _character.transform.rotation = Quaternion.identity;
        _character.transform.localScale = Vector3.one;


        SkinnedMeshRenderer[] skinRenderers = _character.GetComponentsInChildren<SkinnedMeshRenderer>();

        List<Transform> skinModelBones = new List<Transform>();
        List<BoneWeight> skinWeights = new List<BoneWeight>();
        List<CombineInstance> skinCombineMesh = new List<CombineInstance>();
        List<Material> skinModelMaterials = new List<Material>();

        // Collect skin information
        int skinNumSubMeshes = 0;
        foreach (SkinnedMeshRenderer smr in skinRenderers)
        {
            skinNumSubMeshes += smr.sharedMesh.subMeshCount;
        }

        int submeshCounter = 0;
        int[] numVertsSubMesh = new int[skinNumSubMeshes];
        int boneOffset = 0;
        for (int i = 0; i < skinRenderers.Length; i++)
        {
            SkinnedMeshRenderer smr = skinRenderers[i];

            if (smr.enabled)
            {
                skinModelMaterials.AddRange(smr.materials);

                // collect skin bone weights
                BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;

                foreach (BoneWeight bW in meshBoneweight)
                {
                    BoneWeight bWeight = bW;
                    // Bone indices are shifted by the bones already added: if the first mesh has
                    // 20 bones, the second mesh's index 3 becomes 23.
                    bWeight.boneIndex0 += boneOffset;
                    bWeight.boneIndex1 += boneOffset;
                    bWeight.boneIndex2 += boneOffset;
                    bWeight.boneIndex3 += boneOffset;

                    skinWeights.Add(bWeight);
                }
                // Only enabled renderers add bones, matching the bones appended below.
                boneOffset += smr.bones.Length;

                // Collect skin bones
                Transform[] meshBones = smr.bones;
                foreach (Transform bone in meshBones)
                {
                    skinModelBones.Add(bone);
                }

                CombineInstance ci = new CombineInstance();
                ci.mesh = smr.sharedMesh;
                numVertsSubMesh[i] = ci.mesh.vertexCount;
                ci.transform = smr.transform.localToWorldMatrix;
                skinCombineMesh.Add(ci);

                // disable old renderer
                smr.enabled = false;
            }
        }

        // circumvent skin bounds error by collecting bindposes too
        List<Matrix4x4> bindPoses = new List<Matrix4x4>();

        for (int b = 0; b < skinModelBones.Count; b++)
        {
            // The root sits at identity here, so each bind pose equals the bone's world-to-local
            // matrix.
            bindPoses.Add(skinModelBones[b].worldToLocalMatrix * _character.transform.worldToLocalMatrix);
        }

        // create new SkinnedMeshObject
        SkinnedMeshRenderer optimizedSkinMesh = _character.gameObject.AddComponent<SkinnedMeshRenderer>();
        optimizedSkinMesh.sharedMesh = new Mesh();

        // combine the meshes in new SkinnedRenderer
        optimizedSkinMesh.sharedMesh.CombineMeshes(skinCombineMesh.ToArray(), false, true);
        optimizedSkinMesh.materials = skinModelMaterials.ToArray();

        // collect new SkinMesh bones
        optimizedSkinMesh.bones = skinModelBones.ToArray();

        // collect new Skin Mesh bone wheights
        optimizedSkinMesh.sharedMesh.boneWeights = skinWeights.ToArray();

        // collect bindposes. Circumvents wrong sharedMesh.bounds calculation
        optimizedSkinMesh.sharedMesh.bindposes = bindPoses.ToArray();

        Mesh skinMesh = optimizedSkinMesh.sharedMesh;

        // set correct skin mesh bounds
        optimizedSkinMesh.sharedMesh.RecalculateBounds();

        // Puts the character back under this object with the same local placement LoadCharacter
        // uses.
        _character.transform.parent = transform;
        _character.transform.localPosition = Vector3.zero;
        _character.transform.localScale = Vector3.one;
        _character.transform.localRotation = Quaternion.identity;
    }


    /// <summary>
    /// Starts the idle clip at a random point; with accents it then loops: idle for 5 to 10
    /// seconds, a random accent, then idle again 0.5 s before the accent ends.
    /// </summary>
    IEnumerator IdleAnimation()
    {
        PlayAnimation(IdleAnimationName, true, 0.5f, 1f, true);

        string current_anim = "";
        int accents_len = IdleAnimationAccents.Length;
        if (accents_len > 0)
        {


            while (true)
            {
                PlayAnimation(IdleAnimationName, true, 0.5f, 1f, false);
                yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 10f));
                current_anim = IdleAnimationAccents[UnityEngine.Random.Range(0, accents_len)];
                float len = _characterAnimation[current_anim].length;
                PlayAnimation(current_anim, false, 0.5f, 1f, false);
                yield return new WaitForSeconds(len - 0.5f);
            }
        }
    }

    /// <summary>
    /// Deletes the seven keys SaveConfig writes; does nothing without a ConfigPrefix.
    /// </summary>
    public void ClearConfig()
    {
        if (!string.IsNullOrEmpty(ConfigPrefix))
        {
            PlayerPrefs.DeleteKey("CharacterConfig_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigSkin_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigHead_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigHair_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigHairColor_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigBeard_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigBeardColor_" + ConfigPrefix);
        }
    }
    
    /// <summary>
    /// Skin indices are read, defaulting to 0, only if the saved part string was applied
    /// successfully. They go through the int overload, which runs even while readiness is false.
    /// </summary>
    public bool LoadConfig()
    {
        if (!string.IsNullOrEmpty(ConfigPrefix))
        {
            bool loaded = false;
            string config = PlayerPrefs.GetString("CharacterConfig_" + ConfigPrefix, string.Empty);
            if (!string.IsNullOrEmpty(config) && ShowFromConfig(config))
            {
                loaded = true;
            }

            if (loaded)
            {
                int skin = PlayerPrefs.GetInt("CharacterConfigSkin_"+ConfigPrefix, 0);
                int head = PlayerPrefs.GetInt("CharacterConfigHead_" + ConfigPrefix, 0);
                int hair = PlayerPrefs.GetInt("CharacterConfigHair_" + ConfigPrefix, 0);
                int haircolor = PlayerPrefs.GetInt("CharacterConfigHairColor_" + ConfigPrefix, 0);
                int beard = PlayerPrefs.GetInt("CharacterConfigBeard_" + ConfigPrefix, 0);
                int beardcolor = PlayerPrefs.GetInt("CharacterConfigBeardColor_" + ConfigPrefix, 0);

                SetSkinOptions(head, hair, skin, haircolor, beard, beardcolor);
                return loaded;
            }
        }       
        return false;
    }

    /// <summary>
    /// Parts go in as the JSON config string, and hair and head as the six indices; LoadConfig
    /// reads the same keys back.
    /// </summary>
    public void SaveConfig()
    {
        if (!string.IsNullOrEmpty(ConfigPrefix))
        {
            string cfg = GetConfigString();
            PlayerPrefs.SetString("CharacterConfig_"+ConfigPrefix, cfg);
            PlayerPrefs.SetInt("CharacterConfigSkin_"+ConfigPrefix, _selectedSkin);
            PlayerPrefs.SetInt("CharacterConfigHead_"+ConfigPrefix, _selectedHead);
            PlayerPrefs.SetInt("CharacterConfigHair_"+ConfigPrefix, _selectedHair);
            PlayerPrefs.SetInt("CharacterConfigHairColor_"+ConfigPrefix, _selectedHairColor);
            PlayerPrefs.SetInt("CharacterConfigBeard_"+ConfigPrefix, _selectedBeard);
            PlayerPrefs.SetInt("CharacterConfigBeardColor_"+ConfigPrefix, _selectedBeardColor);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Part type names in the dictionary's enumeration order.
    /// </summary>
    public string[] GetPartList()
    {
        string[] mat = new string[_partDatabase.Count];
        _partDatabase.Keys.CopyTo(mat, 0);
        return mat;
    }
	
	/// <summary>
	/// Waits for Config.ConfigActual before building the character and for Config.CDN before
	/// applying parts, since remote requests need it. Readiness is set at the end even if remote
	/// textures are still pending; IsReadyAndTexturesLoaded reports those.
	/// </summary>
	IEnumerator TryLoadCharacter()
	{
        _characterReady = false;

        while (Config.ConfigActual == null)
        {
            yield return new WaitForEndOfFrame();
        }
		LoadCharacter();
		HideAllParts();
		
		while(string.IsNullOrEmpty(Config.CDN))
		{
		    yield return new WaitForEndOfFrame();
		}
		
		if (DoLoadConfig)
		{
	            // If nothing was saved or it failed to apply, every part keeps the default
	            // texture.
	            if (!LoadConfig())
	            {
	                SetOverrideMaterial();
	            }
	        }
	        else
	        {
	            ShowRandom();
	            SetOverrideMaterial();
	        }

        // The ball is hidden on every load, whatever the config says.
        HidePartType("balon");
        PlayAnimation(IdleAnimationName, true, 0, 1, false);
        GoIdle();
        _characterReady = true;
    }

    void Start()
    {
        // Created before the loading coroutine because DoShowPart and HidePartType read and write
        // it.
        _characterConfig = new Dictionary<string, ConfigEntry>();
        _hideGroupDict = new Dictionary<string, HideGroup>();
        for (int i = 0; i < HideGroups.Length; i++)
        {
            HideGroup g = HideGroups[i];
            _hideGroupDict.Add(g.Name, g);
        }


        StartCoroutine("TryLoadCharacter");
    }

    /// <summary>
    /// Part type to the last entry shown for it; hiding a type leaves its entry here.
    /// </summary>
    private Dictionary<string, ConfigEntry> _characterConfig;
}
