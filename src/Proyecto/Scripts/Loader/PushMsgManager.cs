using UnityEngine;
using PRINOTRA;


namespace PRINOTRA
{
	/// <summary>
	/// Very simple push message manager. 
	/// Register for remote notifications
	/// </summary>
	public class PushMsgManager
	{
		// Properties

		/// <summary>
		/// Indicate if this platform support push msg
		/// </summary>
		public static bool Available
		{
			get { return true;}
		}
			
		/// <summary>
		/// 	Indicates if server is online and able to send push msgs
		/// </summary>
		public static bool Ready
		{
			// Ready is reported by the native helper.
			get { return AndoidNotificationHelper.NotificationIsReady (); }
		}

		/// <summary>
		/// Android register process for push msgs.
		/// </summary>
		public static void Init ()
		{
			Debug.Log ("Registering for push msgs ...");

			AndoidNotificationHelper.NotificationRegister ();
		}
	

		/// <summary>
		/// 
		/// Registration id, server can use this token to send individual msgs to device
		/// </summary>
		public static string Token
		{
			get {return AndoidNotificationHelper.NotificationGetToken ();}
		}

		public static void ClearLocalNotificationWithId (string id)
		{
			AndoidNotificationHelper.ClearLocalNotificationWithId(id);
		}

		public static void PushLocalNotification(double segundos, string id, string msg, string action)
		{
			if (!BALF_Settings.Instance.IsKindle)
            {
				// Seconds are truncated to int, so 90.7 becomes 90. Nothing is scheduled on
				// Kindle.
				AndoidNotificationHelper.PushLocalNotification ((int)segundos, id, msg, action);
            }
		}
    }
}
