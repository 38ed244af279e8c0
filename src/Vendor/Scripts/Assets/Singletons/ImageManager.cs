/*
 * Downloads images from a CDN, keeps PNG copies in a disk cache under persistentDataPath, and
 * hands out reference-counted Texture2D objects. RequestImage answers at once from the cache when
 * it can, and otherwise queues an ImageRequest. RequestLoop handles queued requests one at a time:
 * it checks the cache, waits for the network, downloads with a timeout, rejects tiny images, saves
 * to disk and invokes the callback. Cache keys are name_version. They are first filled from the
 * files on disk with no texture loaded, and textures load lazily and are destroyed when
 * ReleaseImage brings the count to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

public class ImageManager : MonoBehaviour {

  /// <summary>
  /// NOT_EXISTS is what GetRequestStatus reports for an id that is neither current nor queued,
  /// including requests that have already finished.
  /// </summary>
  public enum RequestStatus {
    PENDING,
    EXECUTING,
    DONE,
    DONE_CACHED,
    ERROR,
    NOT_REACHABLE,
    CANCELLED,
    NOT_EXISTS,
  }
  
  /// <summary>
  /// The texture is null for every failure status and for download-only requests.
  /// </summary>
  public delegate void ImageRequestCallback (RequestStatus status, Texture2D texture);

  // private class
  private class ImageRequest {
    /// <summary>
    /// The id is returned to the caller for status queries and cancelling. request holds the WWW
    /// during the download, and CancelRequest sets callback to null.
    /// </summary>
    public int id;
    public string image;
    public string CDN;
    public WWW request;
    public RequestStatus status;
    public bool cache;
    public ImageRequestCallback callback;
    public int version;
    public bool compress;
    public bool download_only;
  }

  private class CacheEntry {
    /// <summary>
    /// image is both the name_version key and the file name on disk. texture stays null until
    /// loaded, and refcount counts callers that received it.
    /// </summary>
    public string image;
    public Texture2D texture;
    public int refcount;
  }
  
  // singleton
  private static ImageManager _instance = null;
  /// <summary>
  /// Created lazily on a GameObject kept across scene loads; AddComponent runs Awake, and so Init,
  /// before the instance is returned.
  /// </summary>
  public static ImageManager Instance {
    get {
      if (_instance == null) {
        GameObject go    = new GameObject ();
        DontDestroyOnLoad (go);
        _instance        = go.AddComponent<ImageManager>();
        go.name          = "SingletonImageManager";
      }
      return (_instance);
    }
  }
  
  private int _totalDownloaded = 0;
  public int TotalBytesDownloaded {
    get { return (_totalDownloaded); }
  }

  private void Awake () {
    Init ();
  }

  DriveInfo[] _drives = null;
  /// <summary>
  /// Creates the cache directory, records its drive for free-space checks, and replaces the
  /// dictionary with one entry per existing file. Each entry has no texture and a refcount of 0.
  /// </summary>
  private void PrepopulateCacheEntries () {
    _cachePath = Application.persistentDataPath + "/ImageManagerCache/";
    DirectoryInfo di = Directory.CreateDirectory (_cachePath);
    // La unidad donde está la caché (la primera de GetDrives puede ser otra, p. ej. /proc, sin espacio libre)
    _drives = new DriveInfo[] { new DriveInfo (di.FullName) };
    DirectoryInfo dinfo = new DirectoryInfo (_cachePath);
    _cachePath = dinfo.FullName;
    _imageCache = new Dictionary<string, CacheEntry> ();
    FileInfo[] files = dinfo.GetFiles ();
    foreach (FileInfo file in files) {
      CacheEntry entry = new CacheEntry();
      entry.image = file.Name;
      entry.texture = null;
      entry.refcount = 0;
      _imageCache.Add (entry.image, entry);
    }
  }

  private void Init () {
    _requestQueue = new Queue<ImageRequest>();

    PrepopulateCacheEntries ();
    StartCoroutine ("RequestLoop");
  }

  /// <summary>
  /// Returns false when the PNG is larger than the free space on the cache drive, or when the write
  /// throws IOException. For example, a 500 KB PNG with 400 KB free is not written.
  /// </summary>
  private bool SaveImage (string name, Texture2D texture) {
    byte[] png = texture.EncodeToPNG ();
    bool b_ok = false;

    bool can_write = true;
    if (_drives != null && _drives.Length > 0) {
      long actual_space = _drives[0].AvailableFreeSpace;
      can_write = (actual_space >= png.LongLength);
    }
    if (can_write) {
      try {
        File.WriteAllBytes (_cachePath + name, png);
        b_ok = true;
      } catch (IOException e) {
        PRINOTRADebug.LogWarning ("ImageManager:SaveImage: Error writing to disk " +e.Message);
        b_ok = false;
      }
    }
   
    png = null;
    return (b_ok);
  }

  void RemoveImage (string name, int version) {
    File.Delete (GetPath (name, version));
  }

  public string GetPath (string name, int version) {
    return (_cachePath + name + "_" + version);
  }

  /// <summary>
  /// The 2x2 texture is a placeholder that LoadImage resizes to the file's size. Apply(false, true)
  /// then drops the CPU-side copy, so the texture can no longer be read from scripts.
  /// </summary>
  Texture2D LoadImage (string name, int version, bool compress) {
    Texture2D texture = new Texture2D (2, 2, TextureFormat.ARGB32, false, true);
    texture.name = name;
    texture.filterMode = FilterMode.Trilinear;



    byte[] data = File.ReadAllBytes (GetPath (name, version));
    texture.LoadImage (data);
    texture.wrapMode = TextureWrapMode.Clamp;
    texture.filterMode = FilterMode.Bilinear;
    texture.Compress (true);
    texture.Apply (false, true);

    data = null;
    return (texture);
  }
  /// <summary>
  /// Reads the raw PNG from disk; File.ReadAllBytes throws if the file is missing.
  /// </summary>
  public byte[] GetBytes (string name, int version) {
    string path = GetPath (name, version);
    return (File.ReadAllBytes (path));
  }

  /// <summary>
  /// Splits at the last underscore, so "icon_big_7" gives "icon_big" and version 7. A non-numeric
  /// suffix still returns true, with version 0. No underscore, or one at position 0, returns false
  /// with an empty name.
  /// </summary>
  public bool GetCanonicalName (string filename, out string name, out int version) {
    bool b_found = false;
    int pos = filename.LastIndexOf ('_');
    if (pos > 0) {
      name = filename.Substring (0, pos);
      string buf = filename.Substring (pos + 1);
      try {
        version = Int32.Parse (buf);
      } catch (Exception e) {
        version = 0;
        PRINOTRADebug.LogWarning ("ImageManager:GetCanonicalName: bad descriptor for " +
                             filename + " msg " + e.Message);        
      }

      b_found = true;
    } else {
      version = 0;
      name = String.Empty;
    }

    return (b_found);
  }

  private IEnumerator RequestLoop () {
    _currentRequest = null;
    while (true) {
      Texture2D image = null;
      CacheEntry entry = null;
      // Idles one frame at a time while the queue is empty.
      if (_requestQueue.Count == 0) {
          yield return new WaitForEndOfFrame ();
        continue;
      }

      _currentRequest = _requestQueue.Dequeue ();
      _currentRequest.status = RequestStatus.EXECUTING;
      // On a cache hit, the texture is loaded and its refcount raised only when a callback exists
      // to receive it.
      if (_currentRequest.cache) {
        if (!_currentRequest.download_only) {
          entry = getCacheEntry (_currentRequest.image, _currentRequest.version, _currentRequest.compress);
          if (entry != null) {
            // found
            _currentRequest.status = RequestStatus.DONE_CACHED;
            if (_currentRequest.callback != null) {
              if (entry.texture == null) {
                entry.texture = LoadImage (_currentRequest.image, _currentRequest.version, true);
              }
              entry.refcount++;
              _currentRequest.callback (RequestStatus.DONE_CACHED, entry.texture);
            }
            _currentRequest = null;
            yield return null;
            continue;
          }
        }
        else {
          // Download-only requests just need the file entry to exist; no texture is loaded.
          if (IsCached (_currentRequest.image, _currentRequest.version)) {
            _currentRequest.status = RequestStatus.DONE_CACHED;
            if (_currentRequest.callback != null) {
              _currentRequest.callback (RequestStatus.DONE_CACHED, null);
            }
            _currentRequest = null;
            yield return null;
            continue;
          }
        }
      }

      // Wait for 30 seconds while the app is not reachable.
      float reachable_timeout = 30;
      // Counts down 30 seconds of scaled frame time, then logs a localized message when the key
      // exists, or a fixed one otherwise.
      while (Application.internetReachability == NetworkReachability.NotReachable) {
        yield return new WaitForEndOfFrame ();
        reachable_timeout -= Time.deltaTime;
        if (reachable_timeout <= 0) {
          if (I18N.ExisteCadena ("aviso_sin_red")) {
            PRINOTRADebug.LogError (I18N.GetString ("aviso_sin_red"));
          } else {
            PRINOTRADebug.LogError ("Connection lost!. Please check your network settings");
          }
          break;
        }
      }

      // When still offline, the request fails with NOT_REACHABLE, and the loop moves to the next
      // queued request without yielding.
      if (Application.internetReachability == NetworkReachability.NotReachable) {
        // can't reach!
        _currentRequest.status = RequestStatus.NOT_REACHABLE;
        if (_currentRequest.callback != null) {
          _currentRequest.callback (RequestStatus.NOT_REACHABLE, null);
        }
        if (_currentRequest.request != null) {
          _currentRequest.request.Dispose ();
        }
        _currentRequest = null;
        continue;
      }

      try {
        // The version is not part of the URL; it only makes up the cache key.
        _currentRequest.request = new WWW (_currentRequest.CDN + "/" + _currentRequest.image);
      }
      catch (Exception e) {
        Debug.LogWarning ("ImageManager:Bad URL " + e.Message);
        if (_currentRequest.callback != null) {
          _currentRequest.callback(RequestStatus.ERROR, null);
        }
        // A null current request skips the wait loop and is caught by the null check that follows
        // it.
        _currentRequest = null;
      }

      float timeout = 30;

      // wait for request to be completed!
      while (_currentRequest != null && !_currentRequest.request.isDone) {
        yield return new WaitForEndOfFrame ();
        timeout -= Time.deltaTime;
        if (timeout <= 0) {
          Debug.LogWarning ("ImageManager:Timeout: " + _currentRequest.request.url);
          if (_currentRequest.callback != null) {
            _currentRequest.callback(RequestStatus.ERROR, null);
          }
          _currentRequest = null;
          yield return null;
        }
      }

      if (_currentRequest == null) {
        yield return null; // prevent dumb unity deadloop using timeout (because it doesnt break always the while)
        continue;
      }

      if (!String.IsNullOrEmpty (_currentRequest.request.error)) {
        _currentRequest.status = RequestStatus.ERROR;
        if (_currentRequest.callback != null) {
          _currentRequest.callback (_currentRequest.status, null);
        }        
        _currentRequest = null;
        yield return null;
        continue;
      }
      
      Texture2D new_texture = new Texture2D (2, 2, TextureFormat.ARGB32, false, true);
      new_texture.name = _currentRequest.image;
      new_texture.filterMode = FilterMode.Bilinear;
      new_texture.wrapMode = TextureWrapMode.Clamp;
        _currentRequest.request.LoadImageIntoTexture (new_texture);
      //protecting from the game icon 
      if (new_texture.width <= 8 || new_texture.height <= 8) {
        PRINOTRADebug.LogWarning ("Error loading iPhone image, default icon detected for url " + _currentRequest.request.url);
        _currentRequest.status = RequestStatus.ERROR;
        if (_currentRequest.callback != null) {
          _currentRequest.callback (_currentRequest.status, null);
        }
        GameObject.DestroyImmediate(new_texture);
        _currentRequest.request.Dispose ();
        _currentRequest = null;
        yield return null;
        continue;
      }

      // Any old entry with the same key is replaced and its texture destroyed. The new entry is
      // registered only if the disk write succeeds, and on failure CheckOnceSet limits the player
      // message to once per session. refcount starts at 1 for the caller that receives the
      // texture.
      if (_currentRequest.cache) {
        // save in cache!
        entry = new CacheEntry() {
          image = _currentRequest.image + "_" + _currentRequest.version, 
          texture = new_texture,
          refcount = 1
        };

        if (_imageCache.ContainsKey (entry.image)) {
          CacheEntry old_entry = _imageCache[entry.image];
          if (old_entry.texture != null) {
            GameObject.DestroyImmediate (old_entry.texture);
          }
          _imageCache.Remove (entry.image);
        }
        if (!SaveImage (entry.image, new_texture)) {
          PRINOTRADebug.LogWarning ("ImageManager:SaveImage: Could not make space for image " + entry.image);
          if (!MonoSingleton<SessionVariables>.Instance.CheckOnceSet("ImageSaveError")) {
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("error_disco_lleno"));
          }
        } else {
          _imageCache.Add (entry.image, entry); // make cache only if a local file disk operation can be done
        }
      }
      // Compression and loss of readability come after SaveImage has encoded the PNG from the
      // texture.
      new_texture.Compress (true);
      new_texture.Apply (false, true);

      _currentRequest.status = RequestStatus.DONE;
      image = new_texture;

      // Download-only requests keep the file but free the texture at once, leaving the entry like
      // a prepopulated one.
      if (_currentRequest.download_only && entry != null) {
        GameObject.DestroyImmediate (entry.texture);
        entry.refcount = 0;
        entry.texture = null;
      }

      if (_currentRequest.callback != null) {
        _currentRequest.callback (_currentRequest.status, image);
      }
      _currentRequest.request.Dispose ();
      _currentRequest = null;
    }
  }

  /// <summary>
  /// The key is image + "_" + version; the compress argument plays no part in the lookup.
  /// </summary>
  CacheEntry getCacheEntry (string id, int version, bool compress) {
    CacheEntry entry = null;
    _imageCache.TryGetValue (id + "_" + version, out entry);
    return (entry);
  }

  /// <summary>
  /// Example: two callbacks that received the texture make refcount 2, and the second release
  /// destroys it. The entry stays, so the file can be loaded again.
  /// </summary>
  public void ReleaseImage (string image, int version) {
    CacheEntry entry = getCacheEntry (image, version, true);
    if (entry != null) {
        if (entry.texture != null) {
      entry.refcount--;
          if (entry.refcount <= 0) {
            entry.refcount = 0;
            GameObject.DestroyImmediate (entry.texture);
            entry.texture = null;
          }
        } else {
          entry.refcount = 0;
        }
    }
  }

  /// <summary>
  /// Defaults: no compression and not download-only.
  /// </summary>
  public int RequestImage (string cdn, string image, int version, bool use_cache, ImageRequestCallback callback) {
    return (RequestImage (cdn, image, version, use_cache, false, false, callback));
  }

  public int RequestImage (string cdn, string image, int version, bool use_cache, bool compress_image, ImageRequestCallback callback) {
    return (RequestImage (cdn, image, version, use_cache, compress_image, false, callback));
  }

  /// <summary>
  /// Uses the cache and is download-only, with no callback.
  /// </summary>
  public int DownloadImage (string cdn, string image, int version, bool compressed) {
    return (RequestImage (cdn, image, version, true, compressed, true, null));
  }

  public int RequestImage (string cdn, string image, int version, bool use_cache, bool compress_image, bool download_only, ImageRequestCallback callback) {
    // Cache hits are answered synchronously inside this call and take an id without being queued,
    // so GetRequestStatus later reports NOT_EXISTS for them.
    if (use_cache && IsCached (image, version)) {
      CacheEntry entry = null;
      if (download_only) {
        if (callback != null) {
          callback (RequestStatus.DONE_CACHED, null);
        }
        return (_nextCallbackId++);
      }
      entry = getCacheEntry (image, version, compress_image);
      if (callback != null) {
        if (entry.texture == null) {
          entry.texture = LoadImage (image, version, true);
        }
        entry.refcount++;
        callback (RequestStatus.DONE_CACHED, entry.texture);
      }
      return (_nextCallbackId++);
    }

    ImageRequest request = new ImageRequest () {
      id = _nextCallbackId++,
      CDN = cdn,
      image = image,
      request = null,
      callback = callback,
      cache = use_cache,
      status = RequestStatus.PENDING,
      version = version,
      compress = compress_image,
      download_only = download_only,
    };

    _requestQueue.Enqueue (request);

    return (request.id);
  }

  /// <summary>
  /// Only the current request and queued ones can be found; any other id gives NOT_EXISTS.
  /// </summary>
  public RequestStatus GetRequestStatus (int request_id) {
    if (_currentRequest != null && _currentRequest.id == request_id) {
      return (_currentRequest.status);
    } else {
      foreach (ImageRequest request in _requestQueue) {
        if (request.id == request_id) {
          return (request.status);
        }
      }
      return (RequestStatus.NOT_EXISTS);
    }
  }

  public int PendingRequests {
    get {
      // Queued requests, plus the current one while it is still PENDING or EXECUTING.
      int result = _requestQueue.Count;
      if (_currentRequest != null) {
        switch (_currentRequest.status) {
          case RequestStatus.PENDING:
          case RequestStatus.EXECUTING: {
            result++;
          }
          break;
        }
      }
      return (result);
    }
  }

  void RemoveFilesCache () {
    DirectoryInfo dinfo = new DirectoryInfo (_cachePath);
    FileInfo[] files = dinfo.GetFiles ();
    foreach (FileInfo file in files) {
      File.Delete (file.FullName);
    }
  }

  /// <summary>
  /// Destroys every loaded texture and zeroes the counts but keeps the entries, so later requests
  /// reload from disk.
  /// </summary>
  public void ClearTextures ()
  {
    foreach (CacheEntry entry in _imageCache.Values) {
      if (entry.texture != null) {
        entry.refcount = 0;
        GameObject.DestroyImmediate (entry.texture);
        entry.texture = null;
      }
    }
  }

  public void ClearCache (bool remove_files) {
    ClearTextures ();
    if (remove_files) {
      RemoveFilesCache ();
      // ClearTextures ran first, so no loaded texture is lost when the dictionary is rebuilt from
      // the now empty directory.
      PrepopulateCacheEntries();
    }
  }

  /// <summary>
  /// Queued requests are dropped without any callback; only the current one hears CANCELLED, and
  /// only while PENDING or EXECUTING.
  /// </summary>
  public void StopAllRequests () {
    StopCoroutine ("RequestLoop");
    _requestQueue.Clear ();
    if (_currentRequest != null) {
      if (_currentRequest.status == RequestStatus.EXECUTING || _currentRequest.status == RequestStatus.PENDING) {
        if (_currentRequest.callback != null) {
          _currentRequest.callback (RequestStatus.CANCELLED, null);
        }
      }
    }
  }
  public void CancelAllRequests () {
    StopAllRequests ();
    // RequestLoop starts by clearing _currentRequest, so the cancelled request is no longer
    // current.
    StartCoroutine ("RequestLoop");
  }

  /// <summary>
  /// Checks only the in-memory entries, not the disk.
  /// </summary>
  public bool IsCached (string texture, int version) {
    string id = texture + "_" + version;
    CacheEntry entry = null;
    _imageCache.TryGetValue (id, out entry);
    return (entry != null);
  }

  /// <summary>
  /// Replaces any entry with the same key and writes the PNG. The entry holds tex unless save_only
  /// is set, and starts at refcount 0.
  /// </summary>
  public void SaveCacheEntry (Texture2D tex, string texture, int version, bool compressed, bool save_only) {
    string name = texture + "_" + version;
    CacheEntry old_entry = getCacheEntry (texture, version, compressed);
    if (old_entry != null) {
      if (old_entry.image != null) {
        GameObject.DestroyImmediate (old_entry.texture);
      }
      _imageCache.Remove (name);
    }
    CacheEntry entry = new CacheEntry () {
      image = name,
      texture = save_only ? null : tex,
      refcount = 0
    };
    _imageCache.Add (entry.image, entry);
    SaveImage (name, tex);
  }

  /// <summary>
  /// Destroys any loaded texture, deletes the file when asked, and removes the entry; the result is
  /// false either way.
  /// </summary>
  public bool DeleteCacheEntry (string id, int version, bool delete_file) {
    CacheEntry entry = getCacheEntry (id, version, true);
    if (entry != null) {
      string name = id + "_" + version;
      if (entry.texture != null) {
        GameObject.DestroyImmediate (entry.texture);
      }
      if (delete_file) {
        Debug.Log ("DeleteCacheEntry " + id + " version " +version + " delete " + delete_file);
        RemoveImage (id, version);
      }
      _imageCache.Remove (name);
    }
    return (false);
  }

  /// <summary>
  /// Only clears the callback, so the request still downloads and caches. Queued items are found
  /// through a copy of the queue, which holds the same request objects.
  /// </summary>
  public void CancelRequest (int id) {
    if (_currentRequest != null && _currentRequest.id == id) {
      _currentRequest.callback = null;
    } else {
      ImageRequest[] requests = _requestQueue.ToArray ();
      foreach (ImageRequest request in requests) {
        if (request.id == id) {
          request.callback = null;
          break;
        }
      }
    }
  }

  string _defaultCDN;
  
  /// <summary>
  /// _nextCallbackId starts at 0 and grows on every RequestImage call, including cache hits.
  /// </summary>
  Dictionary <string, CacheEntry> _imageCache;
  Queue<ImageRequest> _requestQueue;
  ImageRequest _currentRequest;
  string _cachePath;
  int _nextCallbackId;
  
  /// <summary>
  /// Cancels work, destroys textures but keeps files, and destroys the object; the next Instance
  /// access creates a fresh one.
  /// </summary>
  public static void ClearGameObject () {
    if (_instance != null) {
      _instance.CancelAllRequests();
      _instance.ClearCache(false);
      GameObject.DestroyImmediate(_instance.gameObject);
      _instance = null;
    }
  }

}
