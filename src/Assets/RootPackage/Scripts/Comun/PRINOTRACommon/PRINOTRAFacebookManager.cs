/*
 * Wraps the FacebookAndroid and Facebook plugin calls in one singleton component that logs in,
 * requests write permission, loads the user's profile and friends, posts messages and photos,
 * shows app request dialogs and looks up names by id. InitAPI subscribes private handlers to
 * FacebookManager events, and OnDestroy removes them. Calls such as Login and
 * RequestWritePermission return at once. Their results arrive later through those handlers, which
 * update _authStatus and invoke _loginCallback or _dialogCallback. StartLogin is a coroutine that
 * drives the whole login sequence by setting _loginCallback and polling the flags it writes each
 * frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Prime31;
using System.Text.RegularExpressions;

public class PRINOTRAFacebookManager : MonoSingleton<PRINOTRAFacebookManager>
{
		/// <summary>
		/// Login and StartLogin set AUTHENTICATING, the login and reauthorization handlers set
		/// LOGGED_IN or FAILED, and InitAPI and Logout set DISCONNECTED.
		/// </summary>
		public enum AuthStatus
		{
				DISCONNECTED,
				AUTHENTICATING,
				FAILED,
				LOGGED_IN
		}
		
		/// <summary>
		/// Object that receives the FacebookDidLogin and FacebookDidNotLogin messages; when it is
		/// null no message is sent.
		/// </summary>
		GameObject _delegate = null;
		string[] _readPermissions = new string[] { "email"};
		string[] _writePermissions = new string[] { "publish_stream", "publish_actions"};
		
		/// <summary>
		/// Decoded response of the "me" graph request; null until it arrives and again after Logout
		/// or RequestUserInfoReload, and every user getter reads from it.
		/// </summary>
		IDictionary _userInfo = null;
		bool _userInfoFailed = false;
		bool _writeEnabled = false;
		bool _initialized = false;
		/// <summary>
		/// Non-null only while a dialog is open, so it doubles as the one-dialog-at-a-time guard;
		/// the dialog completed and failed handlers clear it.
		/// </summary>
		PRINOTRAFacebookManager.DialogCallback _dialogCallback = null;
		/// <summary>
		/// Non-null only while StartLogin runs, which stops a second StartLogin from starting; the
		/// event handlers and RequestUserInfo report results through it.
		/// </summary>
		PRINOTRAFacebookManager.LoginCallback _loginCallback = null;
		PRINOTRAFacebookManager.AuthStatus _authStatus;
		
		public AuthStatus Status{
				get { return _authStatus; } 
		}
		
		public bool CanWrite{
				get { return _writeEnabled; }
		}
	
		public static bool Supported {
				get{ return true; }
		}
		
		public bool IsDialogOpened
		{
				get { return _dialogCallback != null; }
		}
		
		public bool IsSessionValid{
				get { return FacebookAndroid.isSessionValid(); }
		}		
		
		public string AuthToken{
				get { return Facebook.instance.accessToken; }
		}
		
		public bool UserInfoAvailable{
				get { return ( _userInfo != null ); }
		}

		public bool UserInfoFailed{
				get { return _userInfoFailed; }
		}
		
		/// <summary>
		/// Returns empty when the profile is not loaded or lacks the key; the "as string" cast
		/// gives null if the stored value is not a string.
		/// </summary>
		public string UserId{
				get { 
						if (_userInfo != null && _userInfo.Contains ("id")) 
								return _userInfo ["id"] as string; 
						return string.Empty;
				}
		}
		
		public string UserName{
				get 
				{
						if (_userInfo != null && _userInfo.Contains ("username")) {
								return _userInfo ["username"] as string;
						}		
						return string.Empty;
				}							
		}
		
		public string UserCompleteName {
				get{
						if (_userInfo != null && _userInfo.Contains ("name")) {
								return _userInfo ["name"] as string;
						}		
						return string.Empty;
				}
		}
		
		public string UserMail {
				get { 
						if (_userInfo != null && _userInfo.Contains ("email")) {
								return _userInfo ["email"] as string;
						}		
						return string.Empty;
				}				
		}
		
		/// <summary>
		/// InitAPI ignores repeated calls, so its event subscriptions are made only once per
		/// instance.
		/// </summary>
		public override void Init ()
		{
				base.Init ();
				
				InitAPI (BALF_Settings.Instance.FacebookID);
				
		}	
		
		/// <summary>
		/// forceDialog true selects SUPPRESS_SSO and false selects SSO_ONLY. The outcome arrives
		/// later through FacebookLoginOK or FacebookLoginFailed.
		/// </summary>
		public void  Login (bool forceDialog=false)
		{
				_authStatus = AuthStatus.AUTHENTICATING;
				
				FacebookAndroid.setSessionLoginBehavior (forceDialog ? FacebookSessionLoginBehavior.SUPPRESS_SSO : FacebookSessionLoginBehavior.SSO_ONLY);
				FacebookAndroid.loginWithReadPermissions (_readPermissions);				
		}
		

		/// <summary>
		/// Runs up to three stages: read login, profile fetch, then an optional write-permission
		/// reauthorization. If any stage fails it logs out and returns early with _loginCallback
		/// cleared.
		/// </summary>
		public IEnumerator StartLogin (bool request_write, bool forceDialog = false)
		{
				if (Supported && _loginCallback == null) {
						bool _loginOK = false;						
						bool _loginFinished = false;
						
						// The lambda writes to locals captured by the coroutine, which lets the
						// polling loops below see results that the event handlers deliver.
						_loginCallback = (bool suc, string msg) => {
								_loginOK = suc;
								_loginFinished = true;
								if (!suc)
										Debug.LogWarning ("FacebookLoginFailed: " + msg);
						};
						
						Login (forceDialog);
						while (!_loginFinished)
								yield return new WaitForEndOfFrame ();						
						if (!_loginOK) {
								Logout ();
								_loginCallback = null;
								yield break;
						}
					
						RequestUserInfo ();		
						// The loop ends when the profile arrives, or when RequestUserInfo's error
						// branch calls _loginCallback with false.
						while (!UserInfoAvailable && _loginOK)
								yield return new WaitForEndOfFrame ();
						if (!_loginOK) {
								Logout ();
								_loginCallback = null;
								yield break;
						}
									
						
						// When no write stage is needed, _loginFinished is still true from the
						// login stage, so the wait below passes at once.
						if (request_write && !CanWrite) {
								_authStatus = AuthStatus.AUTHENTICATING;
								_loginOK = false;
								_loginFinished = false;
								
								RequestWritePermission ();
						}
								
						while (!_loginFinished) 
								yield return new WaitForEndOfFrame ();						
						if (!_loginOK) {
								Logout ();
								_loginCallback = null;
								yield break;
						}
						// Clearing the callback lets a later StartLogin run.
						_loginCallback = null;
				} else {
						Debug.LogWarning ("StartLogin:Facebook Not Supported!");
				}
		}

		/// <summary>
		/// Calls the plugin logout and sets DISCONNECTED only when the session is valid. The cached
		/// profile and the write flag are cleared in either case.
		/// </summary>
		public void  Logout ()
		{
				if (FacebookAndroid.isSessionValid ()) {
						FacebookAndroid.logout ();		
						_authStatus = AuthStatus.DISCONNECTED;
				}
				_userInfo = null;
				_writeEnabled = false;
		}
		
		public void  SetDelegateGameObject (GameObject obj)
		{
				// Save the game object that will receive event broadcast functions
				_delegate = obj;
		}	

		/// <summary>
		/// Clearing the cache first is required, because RequestUserInfo does nothing while a
		/// profile is cached.
		/// </summary>
		public void  RequestUserInfoReload ()
		{
				_userInfo = null;
				RequestUserInfo ();
		}

		/// <summary>
		/// An error is passed to _loginCallback so that a running StartLogin stops waiting.
		/// </summary>
		public void  RequestUserInfo ()
		{
				if (_userInfo == null) {
						Debug.Log ("Requesting user info ... ");
						_userInfoFailed = false;
						Facebook.instance.graphRequest ("me", (string error, object user) => {
								if (String.IsNullOrEmpty (error)) {
										Debug.Log ("User info received");
										Prime31.Utils.logObject (user);
										_userInfo = user as IDictionary;										
										if (_userInfo == null)
												Debug.LogWarning ("Userinfo is null argh !");
								} else {
										Debug.LogWarning ("PRINOTRAFacebookManager: error requesting user info " + error);
										if (_loginCallback != null)
												_loginCallback (false, error);
								}
								// Set in both branches, so the flag also becomes true when the
								// request succeeds but the result is not a dictionary.
								_userInfoFailed = (_userInfo == null);
						});
				}
		}

		/// <summary>
		/// The result arrives through FacebookReauthOK, or through FacebookLoginFailed, which is
		/// subscribed to reauthorizationFailedEvent.
		/// </summary>
		public void  RequestWritePermission ()
		{
				if (!_writeEnabled) {
						FacebookAndroid.reauthorizeWithPublishPermissions (_writePermissions, FacebookSessionDefaultAudience.FRIENDS);
				}				
		}

		public bool CheckPermission (string permission)
		{
				return false;
		}

		public class FriendInfo
		{
				public string id;
				public string name;
				public string picture_url;
				public bool default_picture;
				public string longname;
				public bool game_installed;
		}

		public delegate void FriendCallback (bool sucess, FriendInfo[] friends);
		/// <summary>
		/// Expects a response shaped like {"data":[{"id":"1","first_name":"A","name":"A
		/// B","installed":true,"picture":{"data":{"url":"u","is_silhouette":false}}}]}. When the
		/// data list is missing, callback is not invoked at all.
		/// </summary>
		public void GetFriendInfo(FriendCallback callback){
				
				GraphRequest ("me/friends?fields=installed,first_name,name,picture", (success, obj ) => {					
						if (callback != null) {
								if (success) {
										List<FriendInfo> list = new List<FriendInfo>();
										
										IDictionary hash = obj as IDictionary;
										IList data = null;
										if (hash != null)
												data = hash["data"] as IList;
										
										if (data != null) {											
												foreach (object o in data) {	
														IDictionary entry = o as IDictionary;
														if (entry != null) {
																FriendInfo fi = new FriendInfo();
																// first_name, name and id are read without Contains
																// checks, unlike the optional fields below.
																fi.name = entry ["first_name"].ToString ();
																fi.longname = entry ["name"].ToString ();
																fi.id = entry ["id"].ToString ();
																
																// A decoded boolean true turns into the string
																// "True" via ToString. A missing key means the game
																// is not installed.
																if (entry.Contains ("installed"))
																		fi.game_installed = entry ["installed"].ToString () == "True";						
																else
																		fi.game_installed = false;
					
																		
																// The picture URL and silhouette flag stay at their
																// defaults (null and false) unless the whole nested
																// picture.data.url path is present.
																if (entry.Contains ("picture")) {
																		IDictionary pic = entry ["picture"] as IDictionary;
																		if (pic != null && pic.Contains ("data")) {
																				IDictionary pic2 = pic ["data"] as IDictionary;
																				if (pic2 != null && pic2.Contains ("url")) {
																						fi.picture_url = pic2 ["url"].ToString ();																						
																						if (pic2.Contains ("is_silhouette"))
																								fi.default_picture = pic2 ["is_silhouette"].ToString () == "True";																									
																				}
																		}
					
																}																
												
																list.Add (fi);
					
														} else {																
																Debug.LogWarning ("PRINOTRAFacebookManager:GetFriendInfo null friend!");
														}				
												}
												
												callback (true, list.ToArray());							
										} else {															
												Debug.LogWarning ("PRINOTRAFacebookManager:GetFriendInfo null list !");
										}	
								} else {
										callback (false, null);
								}
						}
				});
				
		}

		public delegate void PostCallback (bool success, object obj);

		/// <summary>
		/// The request succeeds when error is null or empty. obj is passed to the callback in both
		/// cases, and it is logged only in debug builds.
		/// </summary>
		public void  GraphRequest (string request, PostCallback callback)
		{
				Facebook.instance.graphRequest (request, (string error, object obj) => {
						if (callback != null) {
								if (String.IsNullOrEmpty (error)) {
										if (Debug.isDebugBuild) {
												Prime31.Utils.logObject (obj);										
										}
					
										callback (true, obj);
								} else {
										callback (false, obj);	
								}
						}
				});
		}

		/// <summary>
		/// The whole file is read into memory first. A read failure reports false with a null
		/// object right away and skips the upload.
		/// </summary>
		public void  PostPhoto (string message, string photopath, PostCallback callback)
		{
				byte[] bytes;
				try {
						bytes = File.ReadAllBytes (photopath);
				} catch (Exception e) {
						Debug.LogWarning ("PRINOTRAFacebookManager: PostPhoto " + e.Message);
						if (callback != null)
								callback (false, null);
						return;
				}

				Facebook.instance.postImage (bytes, message, (string error, object obj) => {

						if (callback != null) {
								if (String.IsNullOrEmpty (error))
										callback (true, obj);
								else
										callback (false, obj);	
						}
			   
				});
		}

		public void  PostMessage (string message, PostCallback callback)
		{

				Facebook.instance.postMessage (message, (string error, object obj) => {
						if (callback != null) {
								if (String.IsNullOrEmpty (error))
										callback (true, obj);
								else
										callback (false, obj);	
						}
				});
		}

		public void ShowRequestDialog (DialogCallback cb)
		{
				// A call is ignored while another dialog is open or when cb is null, so the single
				// callback slot is never overwritten.
				if (Supported && !IsDialogOpened && cb != null) {
						Dictionary<string,string>  params_da = new Dictionary<string, string>() { { "message","default" }, { "app_id", Config.GetApiKey("facebook","id")}, { "title", "default" } };
						_dialogCallback = cb;
						FacebookAndroid.showDialog ("apprequests", params_da);        
				}
		}

		public class AppRequest
		{
				public string request_id;
				public string[] user_ids;
		}

		/// <summary>
		/// %5B and %5D are the URL-encoded brackets. A query
		/// "?request=42&amp;to%5B0%5D=7&amp;to%5B1%5D=9" gives request_id "42" and user_ids
		/// ["7","9"]. With no request parameter, request_id stays null. The Uri constructor throws
		/// on a URL that is not absolute.
		/// </summary>
		public  static AppRequest ParseAppRequestURL (string url)
		{
				Regex req_regex = new Regex ("request=([^&]+)", RegexOptions.IgnoreCase);
				Regex users_regex = new Regex ("to%5B[0-9]+%5D=([^&]+)", RegexOptions.IgnoreCase);
		
				AppRequest resp = new AppRequest ();
				List<string> l = new List<string> ();
				Uri u = new Uri (url);
				string q = u.Query;
				Match m = req_regex.Match (q);
				if (m.Success) {
						resp.request_id = m.Groups [1].Value;
				}
				MatchCollection mc = users_regex.Matches (q);
				foreach (Match m2 in mc) {
						if (m2.Success) {
								l.Add (m2.Groups [1].Value);
						}
				}
				resp.user_ids = l.ToArray ();
				return resp;
		}
		
		/// <summary>
		/// Handles failures of both the first login and a write reauthorization, so either one ends
		/// the current StartLogin stage with false.
		/// </summary>
		void  FacebookLoginFailed (P31Error error)
		{
				_authStatus = AuthStatus.FAILED;
				Debug.LogWarning ("Facebook Login Failed " + error.message);

				if (_delegate != null)
						_delegate.SendMessage ("FacebookDidNotLogin", error.message, SendMessageOptions.DontRequireReceiver);
				if (_loginCallback != null)
						_loginCallback (false, error.message);
		}

		/// <summary>
		/// Enables CanWrite and completes StartLogin's write stage.
		/// </summary>
		void  FacebookReauthOK ()
		{				
				_authStatus = AuthStatus.LOGGED_IN;
				_writeEnabled = true;
				if (_loginCallback != null)
						_loginCallback (true, string.Empty);
		}
	
		void  FacebookLoginOK ()
		{
				_authStatus = AuthStatus.LOGGED_IN;
				Debug.LogWarning ("Facebook Login succeded");
		
				if (_delegate != null)
						_delegate.SendMessage ("FacebookDidLogin", SendMessageOptions.DontRequireReceiver);
				if (_loginCallback != null)
						_loginCallback (true, string.Empty);
		}

		public delegate void LoginCallback (bool sucess, string message);
		
		/// <summary>
		/// Any number of calls subscribe only once, because _initialized guards the subscriptions.
		/// It resets _writeEnabled and sets the status to DISCONNECTED.
		/// </summary>
		void InitAPI (string appid)
		{
				if (!_initialized) {
						_authStatus = AuthStatus.DISCONNECTED;
						FacebookAndroid.init (true);
						
						FacebookManager.loginFailedEvent += FacebookLoginFailed;
						FacebookManager.reauthorizationSucceededEvent += FacebookReauthOK;
						FacebookManager.reauthorizationFailedEvent += FacebookLoginFailed;
						FacebookManager.sessionOpenedEvent += FacebookLoginOK;
						FacebookManager.dialogCompletedWithUrlEvent += FacebookDialogComplete;
						FacebookManager.dialogFailedEvent += FacebookDialogFailed;
						
						_writeEnabled = false;			
						_initialized = true;				
				}							
		}

		void FacebookDialogFailed (P31Error err)
		{
				if (_dialogCallback != null) {
						_dialogCallback (false, err.message);
						_dialogCallback = null;
				}
		}

		/// <summary>
		/// The callback is cleared after it runs so that IsDialogOpened turns false and
		/// ShowRequestDialog accepts a new dialog.
		/// </summary>
		void FacebookDialogComplete (string url)
		{				
				if (_dialogCallback != null) {
						_dialogCallback (true, url);	
						_dialogCallback = null;
				}
		}

		public delegate void DialogCallback (bool success, string message);

		/// <summary>
		/// Unsubscribing stops the static FacebookManager events from calling handlers on a
		/// destroyed component. It returns early when the application is not playing.
		/// </summary>
		void OnDestroy ()
		{
				if (!Application.isPlaying)
						return;

				if (_initialized) {
						FacebookManager.loginFailedEvent -= FacebookLoginFailed;
						FacebookManager.reauthorizationSucceededEvent -= FacebookReauthOK;
						FacebookManager.reauthorizationFailedEvent -= FacebookLoginFailed;
						FacebookManager.sessionOpenedEvent -= FacebookLoginOK;	
						FacebookManager.dialogCompletedWithUrlEvent -= FacebookDialogComplete;
						FacebookManager.dialogFailedEvent -= FacebookDialogFailed;
				}
		}

		public delegate void CallbackNameGet (string nombre);
		
		public void GetFirstName (string idfacebook, CallbackNameGet cb)
		{
				StartCoroutine (GetFirstNameCo (idfacebook, cb));
		}

		/// <summary>
		/// Fetches the profile over HTTP with the plugin's current access token and decodes the
		/// JSON body. A decode exception is logged, and cb still receives an empty string whenever
		/// first_name cannot be read.
		/// </summary>
		IEnumerator GetFirstNameCo (string idfacebook, CallbackNameGet cb)
		{
				string token = string.Empty;
				
				token = FacebookAndroid.getAccessToken();

				
				string url = "https://graph.facebook.com/v2.3/" + idfacebook + "?access_token=" + token;
				WWW form = new WWW (url);
				yield return form;
				
				Hashtable respuesta = null;
				try {
						respuesta = MiniJSON.jsonDecode (form.text) as Hashtable;
				} catch (Exception e) {
						Debug.Log ("Ha pasado algo raro accediendo a perfiles de facebook: " + e.Message);
				}
		
				string resp = string.Empty;
				if (respuesta != null) {
						if (respuesta.ContainsKey ("first_name")) 
								resp = respuesta ["first_name"].ToString ();                
				}						

				cb (resp);
		}
		
		public void GetFullName (string idfacebook, CallbackNameGet cb)
		{
				StartCoroutine (GetFullNameCo (idfacebook, cb));
		}
		
		/// <summary>
		/// Works the same as GetFirstNameCo, but reads the "name" field.
		/// </summary>
		IEnumerator GetFullNameCo (string idfacebook, CallbackNameGet cb)
		{
				string token = string.Empty;
				
				token = FacebookAndroid.getAccessToken ();
				
				string url = "https://graph.facebook.com/v2.3/" + idfacebook + "?access_token=" + token;
				WWW form = new WWW (url);
				yield return form;
				
				Hashtable respuesta = null;
				try {
						respuesta = MiniJSON.jsonDecode (form.text) as Hashtable;
				} catch (Exception e) {
						Debug.Log ("Ha pasado algo raro accediendo a perfiles de facebook: " + e.Message);
				}
				
				string resp = string.Empty;
				if (respuesta != null) {
						if (respuesta.ContainsKey ("name"))
								resp = respuesta ["name"].ToString (); 
				}

				cb (resp);
		}
}
