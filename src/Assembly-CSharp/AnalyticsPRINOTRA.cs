/*
 * Sends analytics events to Firebase Analytics. Static helpers log either a fixed event name or
 * one the caller supplies, and echo it to the Unity console only when the static log flag is set.
 * The instance methods turn on collection, set the sign-up user property from the account id and
 * log a login event. They write their progress to an in-memory text log, which is kept under a
 * size cap by dropping whole lines from its start.
 */
using System;
using Firebase;
using Firebase.Analytics;
using UnityEngine;

public class AnalyticsPRINOTRA: MonoBehaviour
{
	/// <summary>
	/// Shared by every static helper: when false, events still go to Firebase but nothing is
	/// printed to the console.
	/// </summary>
	private static bool log = false;
	const int kMaxLogSize = 16382;
	DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
	string logText = "";
	Vector2 scrollViewVector = Vector2.zero;



	void InitializeFirebase() {
		DebugLog("Enabling data collection.");
		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

		DebugLog("Set user properties.");
		// Set the user's sign up method.
		FirebaseAnalytics.SetUserProperty(FirebaseAnalytics.UserPropertySignUpMethod,Config.Cuenta.idusuario);
		// Runs after the user property is set, so the login event is recorded with that property
		// already applied.
		AnalyticsLogin ();

	}

	void OnDestroy() {

	}

	public void AnalyticsLogin() {
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
	}


	public void DebugLog(string s) {
		print(s);
		logText += s + "\n";

		// Drops the oldest line, through its first newline, until the text fits; a 16390-character
		// log loses as many leading lines as needed to reach 16382 or fewer.
		while (logText.Length > kMaxLogSize) {
			int index = logText.IndexOf("\n");
			logText = logText.Substring(index + 1);
		}
		// Pushes the scroll position far past any real content height, so a view that uses this
		// vector shows the newest lines.
		scrollViewVector.y = Int32.MaxValue;
	}

	public static void Log_Home(){
		FirebaseAnalytics.LogEvent("Home");
		if (log)
			Debug.Log ("Log Home");
	}

	public static void Log_Jugar(){
		FirebaseAnalytics.LogEvent("Jugar");
		if (log)
			Debug.Log ("Log Jugar");

	}

	public static void Log_Carrera(){
		FirebaseAnalytics.LogEvent("Carrera");
		if (log)
			Debug.Log ("Log Carrera");
	}

	public static void Log_WorldCup(){
		FirebaseAnalytics.LogEvent("WorldCup");
		if (log)
			Debug.Log ("Log WorldCup");
	}

	public static void Log_Vestuario(){
		FirebaseAnalytics.LogEvent("Vestuario");
		if (log)
			Debug.Log ("Log Vestuario");
	}

	public static void Log_Propiedades(){
		FirebaseAnalytics.LogEvent("Propiedades");
		if (log)
			Debug.Log ("Log Propiedades");
	}

	public static void Log_More(){
		FirebaseAnalytics.LogEvent("More");
		if (log)
			Debug.Log ("Log More");
	}

	public static void SendEvent(string eventName, float? eventValue){
		// Colons are stripped from the name Firebase receives, but the console still prints the
		// original name; a null eventValue is sent as an empty string.
		FirebaseAnalytics.LogEvent(eventName.Replace(":", string.Empty),
			"value", eventValue.ToString());
		if (log)
			Debug.Log (eventName);
		
	}

	public static void SendEvent(string eventName){
		FirebaseAnalytics.LogEvent(eventName.Replace(":",string.Empty));
		if (log)
			Debug.Log (eventName);		
	}

	public static void userID(){
		// Uses the same account id that InitializeFirebase sets as the sign-up property.
		FirebaseAnalytics.SetUserId(Config.Cuenta.idusuario);
		if (log)
			Debug.Log ("User ID: " + Config.Cuenta.idusuario);
	}


}
