/*
 * Runs a photo mode in which the player orbits, zooms and pans a camera by touch, captures frames
 * from an offscreen render texture, and browses, deletes and shares the saved shots. Each shot is
 * stored through ImageManager as a PNG plus a quarter-size thumbnail, and the list of names is
 * kept as a JSON array in PlayerPrefs. BeginState loads that list and sets up the cameras,
 * OnAbrirAlbum adds shots not yet paged to the MultiPageController, and detail-view actions work
 * on _fotoAbierta. Deletions only mark files, which EndState removes. Facebook and Twitter posts
 * run as coroutines that poll manager state each frame.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class GUIPhotos : GUIEstadoBase
{
	/// <summary>
	/// Orders album pages by their stored file names in descending string order. Every element's
	/// Data must be a string.
	/// </summary>
	public class ElementComparer : IComparer<MultiPageElement>
	{
		public int Compare(MultiPageElement a, MultiPageElement b)
		{
			string aD = a.Data as string;
			string bD = b.Data as string;
			
			return bD.CompareTo(aD);
		}
	}
	
	/// <summary>
	/// Walks _listadoFotos from the end, so the most recently added names come first, keeps names
	/// that contain this account's id suffix, and stops at cuantas. With thumbnail true, each name
	/// is mapped to its thumb name first; for example, with id 77, '5_0_77.png' becomes
	/// '5_0_77_thumb.png', which contains '_77_thumb.png'.
	/// </summary>
	public string[] ObtenerUltimas(int cuantas, bool thumbnail)
	{
		List<string> resultado = new List<string>();
		
		string Formato = thumbnail? "_{0}_thumb.png":"_{0}.png";
		
		string FOO = string.Format(Formato, Config.Cuenta.idusuario);
		
		for(int i = _listadoFotos.Count - 1; i >= 0; i--)
		{
			string foto = _listadoFotos[i];
			string RETURN = foto;
			if(thumbnail)
				RETURN = foto.Replace(".png","_thumb.png");
			if(RETURN.Contains(FOO))
				resultado.Add(RETURN);
			
			if(resultado.Count>=cuantas)
			{
				break;
			}
		}
		
		return resultado.ToArray();
	}
	#region Miembros
	
	public UITweener AnimacionVentana;
	
	public GameObject pnAlbum;
	public GameObject pnFotos;
	public GameObject pnDetalleFotos;
	
	public GameObject CamaraFlash;
	public GameObject CamaraFocus;
	public GameObject PanelAyuda;
	
	public Camera CamaraJugador;
	public Camera CamaraEscena;
	
	public Camera CamaraFotos;
	public Camera CamaraFotosScreenShot;

	public Texture2D UltimaFoto;
	
	public AudioClip SonidoShutter;
	
	public float VelocidadRotacion = 0.5f;
	public float VelocidadZoom = 0.5f;
	public float VelocidadAltura = 0.5f;
	public float VelocidadPanning = 0.5f;
	
	public MultiPageController PageController;
	
	public int MaximoFotos = 36;
	
	private const float PINCH_TOLERANCE = 0.8f;
	
	/// <summary>
	/// Orbit controller on CamaraFotos; FixedUpdate drives its angles, distance and pan.
	/// </summary>
	private CamaraOrbit _camaraOrbital;
	
	/// <summary>
	/// Gates touch camera control and is cleared while the album, the detail view or a capture is
	/// up.
	/// </summary>
	private bool _activarMovimiento;
	
	private float _pinchDistance;
	
	/// <summary>
	/// Keeps TomaFoto runs from overlapping.
	/// </summary>
	private bool _tomandoFoto;
	/// <summary>
	/// Name of the photo in the detail view, read by the delete and share actions.
	/// </summary>
	private string _fotoAbierta;
	
	private bool _sendingTweet;
	private bool _postingFacebook = false;
	private bool _facebookFailed = false;
	
	/// <summary>
	/// Saved photo names in capture order, persisted by GuardarListadoFotos.
	/// </summary>
	List<string> _listadoFotos;
	/// <summary>
	/// Files to delete in EndState, filled by ConfirmarBorrarFoto.
	/// </summary>
	List<string> _listadoABorrar;
	
	/// <summary>
	/// How many names at the end of _listadoFotos are not in the album pages yet. OnAbrirAlbum
	/// consumes them and resets the count to 0.
	/// </summary>
	private int FotosTomadas;
	
	#endregion
	
	#region MonoBehaviours
	
	public override void Awake() 
	{
		base.Awake();
		
		_camaraOrbital = CamaraFotos.GetComponent<CamaraOrbit>();
	}
	
	#endregion
	
	#region Gestores de eventos
	
	#region GUI
	
	public void OnCerrar()
	{
		StateManager.Instance.currentState = "GUIPrincipal";
		AnimacionVentana.Toggle();
		AnimacionVentana.eventReceiver = null;
	}
	
	public void OnCerrarAlbum()
	{
		NGUITools.SetActive(pnAlbum, false);
		NGUITools.SetActive(pnFotos, true);
		_activarMovimiento = true;
	}
	
	/// <summary>
	/// Opens the detail panel only when pnDetalleFotos is assigned, and loads the full image by its
	/// cache name with version 0.
	/// </summary>
	public void AbrirDetalleFoto(string foto)
	{
		if(pnDetalleFotos)
		{
			_activarMovimiento = false;
			
			_fotoAbierta = foto;
			
			NGUITools.SetActive(pnDetalleFotos, true);
			NGUITools.SetActive(pnFotos, false);
			
			UIRemoteTexture rt1;
			rt1 = pnDetalleFotos.GetComponentInChildren<UIRemoteTexture>();
			
			if(rt1!=null)
				rt1.LoadTexture("foo", new ImagenCacheable(){
					version = 0,
					ruta = foto
				});
			else
				Debug.LogWarning("GUIPhotos:AbrirDetalleFoto : null remote texture");
		}
	}
	
	public void OnPulsarFoto(MultiPageElement element)
	{
		if(element!=null)
		{
			OnCerrarAlbum();
			AbrirDetalleFoto(element.Data as string);
		}
	}
	
	/// <summary>
	/// Releases the loaded image before going back to the album.
	/// </summary>
	public void OnCerrarDetalleFoto()
	{
		pnDetalleFotos.GetComponentInChildren<UIRemoteTexture>().ReleaseRemote();
		NGUITools.SetActive(pnDetalleFotos, false);
		OnAbrirAlbum();
	}
	
	private void DeleteImages()
	{
		if(_listadoABorrar != null)
			foreach(string s in _listadoABorrar)
			{
				ImageManager.Instance.DeleteCacheEntry(s, 0, true);			
			}
	}
	
	private void MarkAsDelete(string foto)
	{
		if(_listadoABorrar == null)
			_listadoABorrar = new List<string>();
		_listadoABorrar.Add(foto);
	}
	
	/// <summary>
	/// Runs from the confirmation dialog, and false does nothing. The page is matched by name, the
	/// full image and its thumb are only marked for deletion, and the list is saved without the
	/// name.
	/// </summary>
	public void ConfirmarBorrarFoto(bool conf)
	{
		if(conf)
		{
			MultiPageElement El = null;
			foreach(MultiPageElement el in PageController.Elements)
			{
				String Foto1 = el.Data as String;
				
				if(Foto1.CompareTo(_fotoAbierta) == 0)
				{
					El = el;
					break;
				}
			}
			
			if(El!= null)
				PageController.DeleteElement(El);
			
			MarkAsDelete(_fotoAbierta);
			MarkAsDelete(_fotoAbierta.Replace(".png","_thumb.png"));
			
			_listadoFotos.Remove(_fotoAbierta);
			
			GuardarListadoFotos();
			
			OnCerrarDetalleFoto();
		}
	}
	
	public void OnBorrarFoto()
	{
		ColaMensajes.EncolarMensajeConfirmacion(
			I18N.GetString("confirmar_borrar_foto_titulo")
			,I18N.GetString("confirmar_borrar_foto_cuerpo")
			,new MensajeGUI.CallBackMensajeConfirmacion (ConfirmarBorrarFoto));
	}
	
	/// <summary>
	/// Pages are added only for the last FotosTomadas names, so reopening the album adds no
	/// duplicates, and names of other accounts are skipped. For example, with 10 saved photos and 2
	/// taken since the last open, indexes 8 and 9 are examined. Thumbnails load lazily when a page
	/// starts.
	/// </summary>
	public void OnAbrirAlbum()
	{
		if(pnAlbum)
		{
			_activarMovimiento = false;
			
			NGUITools.SetActive(pnAlbum, true);
			NGUITools.SetActive(pnFotos, false);
			
			int total = _listadoFotos.Count;
			
			bool PageAdded = false;
			
			string FOO = string.Format("_{0}.png",Config.Cuenta.idusuario);
			
			for(int cnt = total-FotosTomadas; cnt < total; cnt++)
			{
				
				
				if(_listadoFotos[cnt].Contains (FOO))
				{
					MultiPageElement element = PageController.AddElement();
					element.Data = _listadoFotos[cnt];	
				
					element.PageClicked += OnPulsarFoto;
					
					element.PageStarted += (MultiPageElement e)=>{
					
						UIRemoteTexture rt1;
						rt1 = e.GetComponentInChildren<UIRemoteTexture>();
					
						if(rt1!=null)
							rt1.LoadTexture("FOO",new ImagenCacheable(){
								      ruta = (e.Data as string).Replace(".png","_thumb.png"),
								      version = 0});
						else
							Debug.LogWarning("OnAbrirAlbum: Remotetexture for " + element.Data +" is null !");
					};
				}
				
				// Set for every examined index, so FotosTomadas is reset whenever it was above
				// zero.
				PageAdded = true;
			}
		
			if(PageAdded)
			{
				PageController.SortBy(new ElementComparer());
				FotosTomadas = 0;
			}
			
			PageController.CurrentPage = 0;
		}
		
		
	}

	/// <summary>
	/// Returns false when the full image file is missing, which drops the photo from the list on
	/// load. A missing thumb is rebuilt from mip level 2 of the decoded image, a quarter of each
	/// side; for example, 800x600 gives 200x150.
	/// </summary>
	private bool ComprobarThumbnail(string foto)
	{
		if (!File.Exists(ImageManager.Instance.GetPath (foto, 0)))
			return false;
		
		string FileThumb = foto.Replace(".png","_thumb.png");
		string ThumbPath = ImageManager.Instance.GetPath(FileThumb, 0);
		
		if(!File.Exists(ThumbPath))
		{
			Texture2D TMP = new Texture2D(2,2);
			TMP.LoadImage(ImageManager.Instance.GetBytes(foto, 0));
			TMP.Apply();
			Texture2D thumb = new Texture2D(TMP.width/4, TMP.height/4, TextureFormat.ARGB32, false);
			thumb.SetPixels(TMP.GetPixels(2)); // MIP level 2
			thumb.Apply();
			ImageManager.Instance.SaveCacheEntry(thumb, FileThumb, 0, true, true);
		}
		
		return true;
	}
	
	/// <summary>
	/// Reads the JSON array from PlayerPrefs, keeps only entries whose files exist, and counts them
	/// all as not yet paged. On an exception the list keeps whatever it held at that point, or
	/// becomes empty if it was null.
	/// </summary>
	public void CargarListadoFotos()
	{
		string data = PlayerPrefs.GetString ("BALF:PhotoList",string.Empty);
		if(string.IsNullOrEmpty(data))
			_listadoFotos = new List<string>();
		else
		{
			try
			{
				string[] lista = JsonReader.Deserialize<string[]>(data);
				
				_listadoFotos = new List<string>();
				foreach(string s in lista)
				{
					if(ComprobarThumbnail(s))
					{
						_listadoFotos.Add(s);
					}

				}
				FotosTomadas = _listadoFotos.Count;
			}
			catch(Exception ex)
			{
				PRINOTRADebug.LogError("Error cargando álbum de fotos: " + ex.Message);
				if(_listadoFotos == null)
					_listadoFotos = new List<string>();
			}
		}
	}
	
	private void GuardarListadoFotos()
	{
		string json = JsonWriter.Serialize (_listadoFotos.ToArray());
		PlayerPrefs.SetString("BALF:PhotoList",json);
	}
	
	/// <summary>
	/// Names start with the UTC time as a binary value, then the current list count and the account
	/// id, as in '{now}_3_{id}.png'. The thumb comes from mip level 2, so the texture needs
	/// mipmaps, as TomaFoto's screenshot has.
	/// </summary>
	private void GuardarFoto(Texture2D textura)
	{
		//Guardar la foto grande
		long now = DateTime.UtcNow.ToBinary();
		
		string NombreThumb = string.Format ("{2}_{0}_{1}_thumb.png", _listadoFotos.Count , Config.ConfigActual.cuenta.idusuario, now);
		string Nombre = string.Format ("{2}_{0}_{1}.png", _listadoFotos.Count , Config.ConfigActual.cuenta.idusuario, now);
		
		ImageManager.Instance.SaveCacheEntry(textura, Nombre, 0, true, true);
		
		Texture2D thumb = new Texture2D(textura.width/4, textura.height/4, TextureFormat.ARGB32, false);
		thumb.SetPixels(textura.GetPixels(2)); // MIP level 2
		
		ImageManager.Instance.SaveCacheEntry(thumb, NombreThumb, 0, true, true);
		
		// Only the thumb is destroyed here; the caller owns the full texture.
		DestroyImmediate(thumb);
		
		_listadoFotos.Add(Nombre);
		FotosTomadas += 1;
		
		GuardarListadoFotos();
	}
	
	#endregion
	
	                   
	#endregion
	
	#region EstadoBase
	
	/// <summary>
	/// The help panel shows until OnCerrarAyuda stores EsconderAyuda as 1.
	/// </summary>
	public override void BeginState()
	{
		base.BeginState();
		
		int esconderAyuda = PlayerPrefs.GetInt("EsconderAyuda",0);
		NGUITools.SetActive(PanelAyuda, esconderAyuda == 0);
		
		PRINOTRAFacebookManager fb = PRINOTRAFacebookManager.Instance;
		fb.SetDelegateGameObject(gameObject);
		
		#region Paneles 
		
		NGUITools.SetActive(pnAlbum, false);
		NGUITools.SetActive(pnDetalleFotos, false);
		NGUITools.SetActive(pnFotos, true);
		#endregion

		// Only the photo camera renders to screen. The screenshot camera stays disabled and
		// TomaFoto renders it by hand.
		CamaraJugador.enabled = false;
		CamaraEscena.enabled = false;
		CamaraFotos.enabled = true;
		CamaraFotosScreenShot.enabled = false;
		
		// The 800x600 target fixes the size of every photo; EndState destroys it.
		RenderTexture r = new RenderTexture(800, 600, 24, RenderTextureFormat.ARGB32);
		r.name = base.name;
		r.Create();
		CamaraFotosScreenShot.targetTexture = r;
		CamaraFotosScreenShot.rect = Rect.MinMaxRect(0f,0f,1f, 1f);
		
		NGUITools.SetActive(CamaraFlash, false);
		
		_activarMovimiento = true;
		
		_tomandoFoto = false;
		
		_sendingTweet = false;

		CargarListadoFotos();
		
	}
	
	/// <summary>
	/// Restores the scene cameras, frees the render target, empties the pages and deletes marked
	/// files. Pages are rebuilt on the next entry, because BeginState reloads the list with
	/// FotosTomadas equal to its count.
	/// </summary>
	public override void EndState()
	{
		CamaraJugador.enabled = true;
		CamaraEscena.enabled = true;
		CamaraFotos.enabled = false;
		
		RenderTexture r = CamaraFotosScreenShot.targetTexture;
		CamaraFotosScreenShot.targetTexture = null;
		DestroyImmediate(r);
		
		PageController.ClearPages();
		
		DeleteImages();
		
		base.EndState();
	}
	
	#endregion
	
	#region Métodos GUI
	
	
	public void OnCambioPose()
	{
	}
	
	/// <summary>
	/// Waits for the tween length returned by PlayAllTweens before hiding the panel.
	/// </summary>
	public IEnumerator CerrarAyuda()
	{
		float t = UtilidadesNGUI.PlayAllTweens(PanelAyuda, false, false);

		yield return new WaitForSeconds(t);
		
		NGUITools.SetActive(PanelAyuda, false);
	}
	
	public void OnCerrarAyuda()
	{
		PlayerPrefs.SetInt("EsconderAyuda", 1);
		
		StartCoroutine(CerrarAyuda());
	}
	
	IEnumerator TomaFoto()
	{

		// Refuses with a message once MaximoFotos photos are saved.
		if(_listadoFotos.Count >= MaximoFotos)
		{
			ColaMensajes.EncolarMensajeBasico(I18N.GetString("fotos_maximas_titulo")
				,I18N.GetString("fotos_maximas_mensaje")
				);
			yield break;
		}
		
		if(_tomandoFoto == false)
		{
			_tomandoFoto = true;
			_activarMovimiento = false;
			
			int w = CamaraFotosScreenShot.targetTexture.width;
			int h = CamaraFotosScreenShot.targetTexture.height;
			
			// Created with mipmaps, which Apply rebuilds, so GuardarFoto can take the thumb from
			// mip level 2.
			Texture2D screenshot = new Texture2D(w, h, TextureFormat.ARGB32, true, true);
			screenshot.filterMode = FilterMode.Trilinear;
			
			// Renders first, then waits for the end of frame before reading the target. The
			// previously active render texture is restored afterwards.
			CamaraFotosScreenShot.Render();
			
			yield return new WaitForEndOfFrame();
			
			RenderTexture prev = RenderTexture.active;
			
			RenderTexture.active = CamaraFotosScreenShot.targetTexture;
			
			screenshot.ReadPixels(new Rect(0, 0, w, h), 0, 0);
			screenshot.Apply();
			
			RenderTexture.active = prev;
			
			NGUITools.SetActive(CamaraFlash, true);
			
			UltimaFoto = screenshot;
			
			GuardarFoto(UltimaFoto);
			DestroyImmediate(UltimaFoto);
			UltimaFoto = null;
			
			// The screenshot is already saved and destroyed before the focus, shutter and flash
			// effects play. Movement resumes when the flash tween ends.
			Resources.UnloadUnusedAssets();
			
			yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(CamaraFocus, true, true));
			
			NGUITools.PlaySound(SonidoShutter);
			
			yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(CamaraFlash, true, true));
			
			NGUITools.SetActive(CamaraFlash, false);
			_tomandoFoto = false;
			_activarMovimiento = true;
		} else yield return new WaitForEndOfFrame();
	}
	
	public void OnTomaFoto()
	{
		StartCoroutine(TomaFoto());
	}
	
	/// <summary>
	/// Completion callback of PostPhoto, which ends the wait loop in FacebookStatus.
	/// </summary>
	public void FacebookPhotoPosted(bool success, object obj)
	{
		_postingFacebook = false;
		_facebookFailed = !success;
	}
	
	public void OnFacebookPhoto()
	{
		StartCoroutine(FacebookStatus());
	}
	
	/// <summary>
	/// Does nothing while a post is running or when Facebook is unsupported. Each loop polls once
	/// per frame, first until the session is valid and then until write permission exists. It gives
	/// up when a callback such as FacebookDidNotLogin or FacebookError sets _facebookFailed.
	/// </summary>
	IEnumerator FacebookStatus()
	{
		if(!_postingFacebook && PRINOTRAFacebookManager.Supported)
		{
			_postingFacebook = true;
			_facebookFailed = false;
			this.pnFullScreen.ShowLoading(true);
		
			PRINOTRAFacebookManager fb = PRINOTRAFacebookManager.Instance;
			fb.SetDelegateGameObject(gameObject);
		
			if(!fb.IsSessionValid)
			{
				// hacer login
				fb.Login(false);
			}
			
			while(!fb.IsSessionValid) {
				
				if(_facebookFailed)
				{
					_postingFacebook = false;
					this.pnFullScreen.ShowLoading(false);
					ColaMensajes.EncolarMensajeBasico(
						I18N.GetString("facebook_fallido_titulo").ToUpper()
						,I18N.GetString("facebook_fallido"));
					yield break;
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			if(!fb.CanWrite) 
				fb.RequestWritePermission();
			
			while(!fb.CanWrite) {
				
				if(_facebookFailed)
				{
					_postingFacebook = false;
					this.pnFullScreen.ShowLoading(false);
					ColaMensajes.EncolarMensajeBasico(
						I18N.GetString("facebook_fallido_titulo").ToUpper()
						,I18N.GetString("facebook_fallido"));
					yield break;
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			// If the localized text doesn't take the two format arguments, it is posted
			// unformatted.
			string cuerpo = I18N.GetString("foto_facebook_cuerpo");
			try
			{
				cuerpo = string.Format(cuerpo, Config.Cuenta.codigosocio, Config.Cuenta.nombreusuario);
			} catch (Exception sad)
			{
				Debug.LogWarning("OnFacebookPhoto:FormatException " + sad.Message);
			}
					
			// Posts the cached full-size file of the photo open in the detail view.
			fb.PostPhoto(cuerpo, ImageManager.Instance.GetPath(_fotoAbierta, 0), this.FacebookPhotoPosted);
				
			while(_postingFacebook) yield return new WaitForEndOfFrame();
			
			this.pnFullScreen.ShowLoading(false);
			if(_facebookFailed)
			{
				ColaMensajes.EncolarMensajeBasico(
					I18N.GetString("facebook_fallido_titulo")
					,I18N.GetString("facebook_fallido"));

			}
			else
			{
				ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("facebook_actualizado"));
				
				// GOOGLE-ANALYTICS
				GA.API.Design.NewEvent("Publicar:Facebook:Foto");
			}
		}
	}
	
	public void FacebookDidNotLogin()
	{
		_postingFacebook = false;
		_facebookFailed = true;
	}
		
	public void FacebookSessionInvalidated()
	{
		_postingFacebook = false;
		_facebookFailed = true;
	}
	
	/// <summary>
	/// Clears only the failure flag, so a post in progress keeps waiting.
	/// </summary>
	public void FacebookSessionDidExtendToken()
	{
		_facebookFailed = false;
	}
	
	public void FacebookError()
	{
		_postingFacebook = false;
		_facebookFailed = true;
	}

	void OnTwitterStatus(bool ok)
	{
		this.pnFullScreen.ShowLoading(false);
		_sendingTweet = false;
		if(ok)
		{
			ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("twitter_actualizado"));
			// GOOGLE-ANALYTICS
			GA.API.Design.NewEvent("Publicar:Twitter:Foto");
		}
		else
		{
			ColaMensajes.EncolarMensajeBasico(
				I18N.GetString("tweet_fallido_titulo").ToUpper()
				,I18N.GetString("tweet_fallido_cuerpo"));
		}
	}
	
	/// <summary>
	/// Waits for the Twitter manager to initialize, resets it when it has failed or is logged off,
	/// then polls until READY. A FAILED status during that wait aborts with a message. The result
	/// arrives in OnTwitterStatus, which clears _sendingTweet.
	/// </summary>
	IEnumerator SendTweet(string text)
	{
		if(!_sendingTweet)
		{
			_sendingTweet = true;
			this.pnFullScreen.ShowLoading(true);
			
			while(!PRINOTRATwitterManager.Instance.IsInitilized)
				yield return new WaitForEndOfFrame();
			
			if(PRINOTRATwitterManager.Instance.Status == PRINOTRATwitterManager.AuthStatus.FAILED ||
				PRINOTRATwitterManager.Instance.Status == PRINOTRATwitterManager.AuthStatus.LOGGED_OFF)
			{
				PRINOTRATwitterManager.Instance.Reset();
			}
			
			while(PRINOTRATwitterManager.Instance.Status != PRINOTRATwitterManager.AuthStatus.READY)
			{
				if(PRINOTRATwitterManager.Instance.Status == PRINOTRATwitterManager.AuthStatus.FAILED)
				{
					ColaMensajes.EncolarMensajeBasico(
						I18N.GetString("tweet_fallido_titulo").ToUpper()
						,I18N.GetString("tweet_fallido_cuerpo"));
					_sendingTweet = false;
					this.pnFullScreen.ShowLoading(false);
					yield break;
				}
				yield return new WaitForEndOfFrame();
			}
			
			string mediastring = ImageManager.Instance.GetPath(this._fotoAbierta, 0);

			PRINOTRATwitterManager.Instance.Tweet(text, mediastring, OnTwitterStatus);			
		}
	}
	
	
	/// <summary>
	/// Sends only when the detail panel has a remote texture with a UITexture. The tweet attaches
	/// the cached file of _fotoAbierta, not that texture.
	/// </summary>
	public void OnTweetPhoto()
	{
		UIRemoteTexture rt = pnDetalleFotos.GetComponentInChildren<UIRemoteTexture>();
	
		if(rt!=null)
		{
			UITexture tx = rt.GetComponent<UITexture>();
			
			if(tx != null)
			{
				string cuerpo = I18N.GetString("foto_tweet_cuerpo");
				try
				{
					cuerpo = string.Format(cuerpo, Config.Cuenta.codigosocio, Config.Cuenta.nombreusuario);
				} catch (Exception sad)
				{
					Debug.LogWarning("OnTweetPhoto:FormatException " + sad.Message);
				}

				
				StartCoroutine(SendTweet(cuerpo));
			}
		}

	}

	#endregion
	
	#region Métodos
	
	#region MonoBehaviours
	
	/// <summary>
	/// One finger moving rotates the camera, using the Mouse X and Mouse Y axes scaled by
	/// speed/5.5. With two fingers, the normalized move directions pick the gesture: a dot product
	/// of -0.8 or less (opposite directions) zooms, 0.8 or more (same direction) pans, and anything
	/// between is ignored.
	/// </summary>
	void FixedUpdate()
	{
		if (_activarMovimiento) 
		{
			if (Input.touchCount == 1)
			{
				if (Input.touches[0].phase == TouchPhase.Moved)
				{
					float rotX = Input.GetAxis("Mouse X") ;
					float rotY = Input.GetAxis("Mouse Y");

					_camaraOrbital.RotacionGrados += rotX * (VelocidadRotacion / 5.5f);
					_camaraOrbital.AlturaGrados -= rotY * (VelocidadAltura / 5.5f);
				}
			} else if (Input.touchCount == 2)
			{			
				
				if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)
				{
					// Pinch distance is measured in screen heights, so zoom speed does not depend
					// on resolution; a new touch resets the baseline.
					_pinchDistance = (Input.touches[0].position - Input.touches[1].position).magnitude / Screen.height;
				}
				
				if (Input.touches[0].phase == TouchPhase.Moved && Input.touches[1].phase == TouchPhase.Moved)
				{
					Vector2 prev0 = Input.touches[0].deltaPosition.normalized;
					Vector2 prev1 = Input.touches[1].deltaPosition.normalized;
					
					float currentPinch = (Input.touches[0].position - Input.touches[1].position).magnitude / Screen.height;

					float d = Vector2.Dot(prev0, prev1);
					
					if (d <= -PINCH_TOLERANCE)
					{
						// Pinch Zoom
						float delta = currentPinch - _pinchDistance;
						
						// For example, fingers spreading by 0.1 screen heights with VelocidadZoom
						// 0.5 lower Distancia by 0.1*0.5*10 = 0.5.
						_camaraOrbital.Distancia -= delta * VelocidadZoom * 10.0f;

					} else if (d >= PINCH_TOLERANCE)
					{
						// Pan
						float deltaX = Mathf.Max(prev0.x, prev1.x);
						float deltaY = Mathf.Max(prev0.y, prev1.y);
						
						_camaraOrbital.PanX += deltaX * VelocidadPanning;
						_camaraOrbital.PanY += deltaY * VelocidadPanning;
					}
					
					// The baseline follows each moved frame, so zoom applies the change between
					// frames.
					_pinchDistance = currentPinch;
				}

			}
		}
	}
	
	#endregion
	
	#endregion
}
