/*
 * Plays looping background music and crossfades between two AudioSources. PlayMusic and StopMusic
 * only record a pending request in fields. TrackRoutine, started by InitMusic, polls those fields
 * every frame, waits for any asset-bundle load, fades the spare source in and the current one out,
 * then swaps the two and clears the request. BackgroundMusicRoutine feeds it random tracks from
 * BackGroundTracks, with random play and silence times. Init has to run before any request is
 * made, because it creates both sources and starts TrackRoutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoSingleton<MusicManager> {
  /// <summary>
  /// Range in seconds that each background track plays before its fade-out starts; the two values
  /// are passed to Random.Range as float bounds.
  /// </summary>
  public float MusicTimeMin = 60;
  public float MusicTimeMax = 120;
  /// <summary>
  /// Range in seconds of the silence between background tracks; the 1 second fade-out counts as
  /// part of it.
  /// </summary>
  public float SilenceTimeMin = 120;
  public float SilenceTimeMax = 240;

  /// <summary>
  /// Each name is looked up first in the audio asset bundle, then through Resources.Load.
  /// </summary>
  public string[] BackGroundTracks = { "main", "main2", "main3" };

  /// <summary>
  /// Makes Init run its setup only once, since the singleton's Awake and Instance getter may both
  /// call it.
  /// </summary>
  bool _wasInit = false;
  bool _musicEnabled = true;

  const string SOUND_KEY = "MusicManager:MusicEnabled";

  /// <summary>
  /// _currentTrackName names what the current source plays, and _requestedTrackName the pending
  /// track; PlayMusic compares both so that repeat requests are ignored.
  /// </summary>
  string _currentTrackName = null;
  string _lastTrack = string.Empty;
  string _requestedTrackName = null;

  /// <summary>
  /// Pending request read by TrackRoutine: a clip (or a bundle load), its name, a fade in seconds,
  /// or _requestedStop for a move to silence.
  /// </summary>
  AudioClip _requestedTrack = null;
  AudioSource _currentAudioSource = null;
  AudioSource _requestedAudioSource = null;
  float _requestedFade = 0;
  bool _requestedStop = false;
  /// <summary>
  /// True while TrackRoutine is mid-transition; PlayMusic and StopMusic ignore every call made
  /// while it is set.
  /// </summary>
  bool _changingTrack = false;

  AssetBundle _audioAssetBundle = null;
  /// <summary>
  /// A non-null pending bundle load blocks further PlayMusic calls until TrackRoutine takes it and
  /// resets it to null.
  /// </summary>
  AssetBundleRequest _audioABRequest = null;

  bool _assetBundleTrack = false;

  /// <summary>
  /// Target volume for the playing source, and the end value of every fade-in; InitMusic sets it to
  /// 1.
  /// </summary>
  float _musicVol;
  bool _backgroundMusicPlaying = false;

  public float Volume {
    get { return _musicVol; }
    set {
      // Clamped to 0..1, so 1.5 becomes 1, and applied at once to the current source.
      _musicVol = Mathf.Clamp (value, 0, 1);
      if (_currentAudioSource != null) {
        _currentAudioSource.volume = _musicVol;
      }
    }
  }

  public bool IsSupported
  {
    get {
      return (true);
    }
  }

  public bool MusicEnabled {
    get {
      // IsSupported returns true, so this reduces to the stored flag.
      return (IsSupported && _musicEnabled);
    }
    set {
      // Only a real change is saved, as 1 or 0 under SOUND_KEY, which InitMusic reads back as the
      // start value.
      if (_musicEnabled != value) {
        PlayerPrefs.SetInt(SOUND_KEY, value ? 1 : 0);
        _musicEnabled = value;
        if (_musicEnabled) {
          EnableMusic();
        }
        else {
          DisableMusic();
        }
      }
    }
  }

  void EnableMusic()
  {
    StartBackGroundMusic();
  }

  void DisableMusic()
  {
    StopBackgroundMusic();
  }

  public override void Init () {
      if (!_wasInit && IsSupported) {
        _wasInit = true;
        base.Init ();
        // The bundle coroutine starts before InitMusic, so early PlayMusic calls may find no
        // bundle yet and use Resources instead.
        InitBundles ();
        InitMusic ();
      }
  }

  public void StartBackGroundMusic()
  {
    if (!_backgroundMusicPlaying)
    {
      _backgroundMusicPlaying = true;
      // The coroutine is started by name, so that StopCoroutine with the same string can stop it.
      StartCoroutine("BackgroundMusicRoutine");
    }
  }

  public void StopBackgroundMusic()
  {
    if (_backgroundMusicPlaying)
    {
      // Cuts the music without a fade; StopMusic does nothing if a transition is already running.
      StopMusic(0);
      StopCoroutine("BackgroundMusicRoutine");
      _backgroundMusicPlaying = false;
    }
  }

  IEnumerator BackgroundMusicRoutine()
  {
    // Works on a copy and removes each pick, so every track plays once per round; with three
    // names, the list is refilled after the third pick.
    List<string> tracks = new List<string>(BackGroundTracks);
    while (true)
    {
      if (tracks.Count == 0)
      {
        tracks = new List<string>(BackGroundTracks);
      }
      // The integer overload excludes the upper bound, so the index is always valid for the list.
      int index = UnityEngine.Random.Range(0, tracks.Count);
      string track = tracks[index];
      tracks.Remove(track);
      // This request is ignored if the track is already current or pending, or if a change is in
      // progress.
      PlayMusic(track, 1f);
      float music_time = UnityEngine.Random.Range(MusicTimeMin, MusicTimeMax);
      yield return new WaitForSeconds(music_time);
      float silence_time = UnityEngine.Random.Range(SilenceTimeMin, SilenceTimeMax);
      StopMusic(1);
      yield return new WaitForSeconds(silence_time);
    }
  }

  /// <summary>
  /// Checks at the end of each frame until Config.ConfigActual exists, then takes the bundle from
  /// the manager; if it stays null, every track comes from Resources.
  /// </summary>
  IEnumerator LoadAssetBundle () {

    while (Config.ConfigActual == null)
    {
      yield return new WaitForEndOfFrame();
    }
    PRINOTRA.AssetBundleManager mgr = PRINOTRA.AssetBundleManager.Instance;
    _audioAssetBundle = mgr.GetAssetBundle ("musica");
    if (_audioAssetBundle == null) {
      PRINOTRADebug.LogWarning("MusicManager: Audio asset bundle not found");
    }
  }

  void InitBundles () {
    StartCoroutine (LoadAssetBundle ());
  }

  /// <summary>
  /// A null return tells PlayMusic to fall back to Resources.Load.
  /// </summary>
  AssetBundleRequest GetTrackFromBundle (string track) {
    AssetBundleRequest request = null;
    if (_audioAssetBundle != null) {
      request = _audioAssetBundle.LoadAssetAsync (track, typeof(AudioClip));
    }
    else {
      Debug.LogWarning("MusicManager:GetTrackFromBundle failed");
    }
    return (request);
  }

  /// <summary>
  /// _lastTrack is stored even when the request is refused. Bundle tracks start an async load that
  /// TrackRoutine waits on, while Resources tracks load at once. If neither gives anything, no
  /// request is recorded.
  /// </summary>
  public void PlayMusic (string track, float fade_time) {
    _lastTrack = track;
    if (IsSupported && _musicEnabled && !_changingTrack && _currentTrackName != track && _requestedTrackName != track && _audioABRequest == null && !_requestedStop) {
      _audioABRequest = GetTrackFromBundle (track);
      AudioClip clip = null;
      if (_audioABRequest == null) {  // not found in bundle
        clip = Resources.Load (track, typeof(AudioClip)) as AudioClip;
        _assetBundleTrack = false;
      }
      else {
        _assetBundleTrack = true;
      }

      // messy stuff:
      if (clip != null || _audioABRequest != null) {
        _requestedTrack = clip;
        _requestedTrackName = track;
        // A negative fade becomes 0, which TrackRoutine treats as an instant switch.
        _requestedFade = Mathf.Max(0, fade_time);
      }
    }
  }

  public void ResumeLast()
  {
    // Ignored while that track is still current, because PlayMusic skips a name equal to
    // _currentTrackName.
    PlayMusic(_lastTrack, 0.1f);
  }

  /// <summary>
  /// Clears the pending request and any bundle load. TrackRoutine then fades the current source
  /// out, swaps to the empty spare, and leaves the current name null.
  /// </summary>
  public void StopMusic (float fade_time) {
    if (IsSupported && !_changingTrack && !_requestedStop) {
      _requestedStop = true;
      _requestedTrack = null;
      _requestedTrackName = null;
      _requestedFade = Mathf.Max(0, fade_time);
      _audioABRequest = null;
      _currentTrackName = null;
      _assetBundleTrack = false;
    }
  }

  /// <summary>
  /// Stops both sources at once without touching request state, so TrackRoutine and the track names
  /// are left as they were.
  /// </summary>
  public void ForceStop()
  {
    if (IsSupported)
    {
      if (_currentAudioSource != null)
      {
        _currentAudioSource.Stop();
      }
      if (_requestedAudioSource != null)
      {
        _requestedAudioSource.Stop();
      }
    }
  }

  void InitMusic () {
    if (IsSupported) {
       // With no saved value the default is 1, meaning music is enabled.
       int enabled = PlayerPrefs.GetInt(SOUND_KEY, 1);
      _musicEnabled = enabled != 0;

      // Both sources start disabled and looping; TrackRoutine swaps their roles on each change.
      _currentAudioSource = gameObject.AddComponent<AudioSource>();
      _requestedAudioSource = gameObject.AddComponent<AudioSource>();

      _currentAudioSource.enabled = false;
      _currentAudioSource.loop = true;
      _currentAudioSource.playOnAwake = false;

      _requestedAudioSource.enabled = false;
      _requestedAudioSource.loop = true;
      _requestedAudioSource.playOnAwake = false;

      _musicVol = 1;
      // Stopping first keeps a second call from running two TrackRoutine loops.
      StopCoroutine ("TrackRoutine");
      StartCoroutine ("TrackRoutine");
    }
  }

  IEnumerator TrackRoutine () {
    while (true) {
      // Yields one frame at a time until a clip, a bundle load or a stop is pending.
      while (_requestedTrack == null && _audioABRequest == null && !_requestedStop) {
        yield return null;
      }
      _changingTrack = true;
      // For bundle tracks, waits until the async load is done and takes its asset as the clip.
      if (_assetBundleTrack && _audioABRequest != null) {
        while (!_audioABRequest.isDone) {
          yield return new WaitForEndOfFrame();
        }
        _requestedTrack = _audioABRequest.asset as AudioClip;
      }
      _requestedAudioSource.clip = _requestedTrack;
      if (_requestedTrack != null) {
        _requestedAudioSource.Stop();
      }

      // Example with a 1 second fade: at 0.5 s the new source is at half of _musicVol and the old
      // one at half of its start volume. Time.deltaTime makes this scaled game time.
      if (_requestedFade > 0) {
        float v_fade_out = _currentAudioSource.volume;
        float elapsed_time = 0;

        if (_requestedTrack != null) {
          _requestedAudioSource.enabled = true;
          _requestedAudioSource.volume = 0;
          _requestedAudioSource.Play();
        }

        while(elapsed_time < _requestedFade) {
          float factor = elapsed_time / _requestedFade;
          if (_requestedTrack != null) {
            _requestedAudioSource.volume = Mathf.Lerp (0, _musicVol, factor);
          }
          if (_currentAudioSource.isPlaying) {
            _currentAudioSource.volume = Mathf.Lerp (v_fade_out, 0, factor);
          }
          elapsed_time += Time.deltaTime;
          yield return null;
        }
      }
      else {
        if (_requestedTrack != null) {
          _requestedAudioSource.enabled = true;
          _requestedAudioSource.volume = _musicVol;
          _requestedAudioSource.Play();
        }
      }
      // The old source is fully reset so it can serve as the next spare.
      _currentAudioSource.Stop();
      _currentAudioSource.enabled = false;
      _currentAudioSource.volume = 0;
      _currentAudioSource.clip = null;

      // For a stop request the pending name is null, so the current name becomes null too.
      _currentTrackName = _requestedTrackName;

      AudioSource tmp = _currentAudioSource;
      _currentAudioSource = _requestedAudioSource;
      _requestedAudioSource = tmp;

      _requestedTrack = null;
      _requestedTrackName = null;
      _requestedFade = 0;
      _requestedStop = false;
      _changingTrack = false;
      _audioABRequest = null;
      // If music was disabled while the change was running, the track that just started is stopped
      // on the next cycle with no fade.
      if (!_musicEnabled && _currentTrackName != null) {
        StopMusic(0);
      }
    } // end while

  }
}
