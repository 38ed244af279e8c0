/*
 * Errors are stored in PlayerPrefs under fixed keys, while warnings and logged errors become
 * GA.API error events with a stack trace appended.
 */
using UnityEngine;
using System.Text;

public class PRINOTRADebug {
	
	private static StringBuilder _logQueue;
	
	public PRINOTRADebug() {}

	/// <summary>
	/// Each call overwrites the same three keys, so only the latest error is kept; this overload
	/// records the current stack.
	/// </summary>
	public static void LogError(string str) {
		

		PlayerPrefs.SetString("LastError", str);
		PlayerPrefs.SetString("LastStackTrace", System.Environment.StackTrace);
		PlayerPrefs.SetString("PRINOTRADebug.FatalError", str);
	}

	public static void LogWarning(string str) {
		GA.API.Error.NewErrorEvent(GA_Error.SeverityType.warning, str+"\n\n"+System.Environment.StackTrace); 
	}

	public static void LogWarning(string str, string stack) {
		GA.API.Error.NewErrorEvent(GA_Error.SeverityType.warning, str+"\n\n"+stack);
	}


	public static void LogError(string str, string stacktrace) {
		PlayerPrefs.SetString("LastError", str);
		PlayerPrefs.SetString("LastStackTrace", stacktrace);
		string errorstr = str + "\n\n--STACK_TRACE\n" + stacktrace;
		PlayerPrefs.SetString("PRINOTRADebug.FatalError", errorstr);
	}
	
	/// <summary>
	/// Has the shape of Unity's Application.LogCallback: exceptions go to PlayerPrefs along with
	/// WebRequestManager's last request and response, errors go to GA.API, and other log types are
	/// ignored.
	/// </summary>
	public static void LogCallback(string msg, string stack, LogType type) {
		//exception
		if (type == LogType.Exception)
		{
			PlayerPrefs.SetString("LastError", msg);
			PlayerPrefs.SetString("LastStackTrace", stack);
			PlayerPrefs.SetString("LastRequest", WebRequestManager.Instance.LastRequest);
			PlayerPrefs.SetString("LastResponse", WebRequestManager.Instance.LastResponse);
			PlayerPrefs.SetString("PRINOTRADebug.FatalError", msg + "\n\n\n" + stack );
		}else if (type == LogType.Error)
		{
			GA.API.Error.NewErrorEvent(GA_Error.SeverityType.error, msg + "\n\n\n" + stack);
		}
	}
}
