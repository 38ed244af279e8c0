/*
 * Wraps the Prime31 Twitter plugin for Android so the game can log in and post one status update
 * at a time. Init subscribes to the login and request events once per process, guarded by a static
 * flag, and leaves the status at LOGGED_OFF. Reset must bring the status to READY before Tweet
 * will accept a post. A tweet stores its callback and sets _posting, and the request events clear
 * the flag and call the stored callback once.
 */
using UnityEngine;
using System;
using Prime31;
using System.IO;

public class PRINOTRATwitterManager : MonoSingleton<PRINOTRATwitterManager>
{
		public enum AuthStatus
		{
				AUTHENTICATING,
				READY,
				FAILED,
				LOGGED_OFF
		}
		public delegate void TweetCallback (bool sucess);
		
		/// <summary>
		/// Static, so the event subscriptions and the plugin init survive a new instance and are
		/// not repeated.
		/// </summary>
		static bool _isInitialized = false;
		public static string ConsumerKey = String.Empty; 
		public static string SecretKey = String.Empty;

		bool _posting = false;

		PRINOTRATwitterManager.AuthStatus _authStatus;
		PRINOTRATwitterManager.TweetCallback _currentCallback = null;
		
		public PRINOTRATwitterManager.AuthStatus Status{
				get{ return _authStatus; }
		}			
		
		public bool IsPosting{
				get { return _posting;}
		}
		
		public bool IsLoggedIn{
				get { return TwitterAndroid.isLoggedIn ();}
		}
		
		public bool IsInitilized{
				get {return _isInitialized;}
		}
		
		/// <summary>
		/// When already logged in, the status becomes READY at once. Otherwise the login dialog
		/// opens and the status stays AUTHENTICATING until OnLoginOKAndroid or OnLoginFailed
		/// changes it.
		/// </summary>
		public void  Reset ()
		{
				_authStatus = AuthStatus.AUTHENTICATING;
				_posting = false;
				
				bool last=false;
				if (!TwitterAndroid.isLoggedIn()) {			
						TwitterAndroid.showLoginDialog(last);
				} else {
						_authStatus = AuthStatus.READY;
				}
		}
		
		public override void Init ()
		{
				base.Init ();

				if (!_isInitialized) {
						_isInitialized = true;
						_authStatus = AuthStatus.LOGGED_OFF;

						TwitterManager.loginFailedEvent += OnLoginFailed;
						TwitterManager.loginSucceededEvent += OnLoginOKAndroid;
						TwitterManager.requestDidFailEvent += OnRequestFailed;
						TwitterManager.requestDidFinishEvent += OnRequestOK;

						TwitterAndroid.init (ConsumerKey, SecretKey,"twitterplugin");
				}
		} 
		
		void  OnPostOK ()
		{
				Debug.Log ("Twitter: Post OK !");
				
				_posting = false;
				if (_currentCallback != null)
						_currentCallback (true);
				_currentCallback = null;
		}

		void  OnPostFailed (string ret)
		{
				Debug.Log ("Twitter: Post failed " + ret);
				
				_posting = false;
				if (_currentCallback != null)
						_currentCallback (false);						
				_currentCallback = null;

		}

		void  OnTwitterInitOK ()
		{
				_isInitialized = true;
		}

		void  OnLoginFailed (string ret)
		{
				_authStatus = AuthStatus.FAILED;
				Debug.LogWarning ("Twitter login Failed !" + ret);
		}

		void  OnLoginOK (string msg)
		{
				_authStatus = AuthStatus.READY;
				Debug.Log ("Twitter Login OK: "+msg);
		}
		
		void  OnLoginOKAndroid (string name)
		{
				_authStatus = AuthStatus.READY;
				Debug.Log ("Twitter Login OK (" + name +") ");
		}

		/// <summary>
		/// Request events end any pending post: they clear _posting, invoke the stored callback and
		/// then drop it.
		/// </summary>
		void  OnRequestOK (object obj)
		{
				Debug.Log ("Twitter: Request OK!");

				_posting = false;
				if (_currentCallback != null)
						_currentCallback (true);
				_currentCallback = null;
		}

		void  OnRequestFailed (string err)
		{
				Debug.Log ("Twitter: Request failed: " + err);
				
				_posting = false;
				if (_currentCallback != null)
						_currentCallback (false);				
				_currentCallback = null;
		}
		
		public void  Logout ()
		{
				TwitterAndroid.logout ();
				_authStatus = AuthStatus.LOGGED_OFF;
		}

		public void  Tweet (string text, TweetCallback cback)
		{
				// Rejects a second tweet while one is pending, and any tweet unless the status is
				// READY; in both cases the callback receives false.
				if (!_posting) {
						switch (_authStatus) {
								case AuthStatus.READY:
										_posting = true;
										_currentCallback = cback;
										TwitterAndroid.postStatusUpdate (text);
										break;
								default:
										Debug.LogWarning ("TwitterManager: auth state is " + _authStatus + " please Reset() first!");
										if (cback != null)
												cback (false);
										break;						
						}
				} else {
						Debug.LogWarning ("TwitterManager: Cannot launch two posts at a time !");
						if (cback != null)
								cback (false);
				} 
		}
		
		/// <summary>
		/// When the image file cannot be read, OnPostFailed resets _posting and reports false
		/// before any request is sent.
		/// </summary>
		public void  Tweet (string text, string path, TweetCallback cback)
		{
				if (!_posting) {
						switch (_authStatus) {
								case AuthStatus.READY:
										_posting = true;
										_currentCallback = cback;
            
										byte[] image;
										try {
												image = File.ReadAllBytes (path);
										} catch (Exception e) {
												OnPostFailed (e.Message);
												break;
										}
										TwitterAndroid.postStatusUpdate (text, image);
										break;
								default:
										Debug.LogWarning ("TwitterManager: auth state is " + _authStatus + " please Reset() first!");
										if (cback != null)
												cback (false);
										break;						
						}
				} else {
						Debug.LogWarning ("TwitterManager: Cannot lauch two posts a a time");
						if (cback != null)
								cback (false);
				} 
		}

}
