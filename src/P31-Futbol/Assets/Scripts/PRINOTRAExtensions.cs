using System;
using UnityEngine;
using JsonFx.Json;

public class PRINOTRAExtensions
{
	/// <summary>
	/// Deserializa y captura excepciones en deserialización.
	/// </summary>
	/// <returns>The object prefs.</returns>
	/// <param name="key">Key.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T GetObjectPrefs<T>(string key)
	{
		// A missing key, an empty string or a failed parse all return default(T), which is null
		// for reference types. A parse failure is only logged.
		T obj = default(T);
		string data = PlayerPrefs.GetString(key, String.Empty);
		
		if (!String.IsNullOrEmpty(data))
		{
			try
			{
				obj = JsonReader.Deserialize<T>(data);
			}
			catch (Exception e)
			{
				Debug.LogWarning("GetObjectPrefs:Deserialize error: " + e.Message);
			}
		}

		return obj;
	}

	/// <summary>
	/// Serializa y captura excepciones en serialización.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="obj">Object.</param>
	public static void SetObjectPrefs(string key, object obj)
	{
		try
		{
			// If serialisation fails, the key keeps its previous value.
			PlayerPrefs.SetString(key, JsonWriter.Serialize(obj));
		}
		catch (Exception e)
		{
			Debug.LogWarning("SetObjectPrefs: Serialize error " + e.Message);
		}
	}
	
	/// <summary>
	/// Accepts "RRGGBB" with or without "#", e.g. "#FF8000" -&gt; (1, 0.502, 0). Null, empty or any
	/// other length returns black with the given alpha. Non-hex characters make Convert.ToByte
	/// throw.
	/// </summary>
	public static Color ColorFromHexString(string colorString, float alpha)
	{
		Color outColor = Color.black;
		outColor.a = alpha;

		if (String.IsNullOrEmpty(colorString))
			return outColor;

		colorString = colorString.Replace("#", String.Empty).Trim().ToUpper();

		if (colorString.Length != 6)
			return outColor;

		// r
		byte byteR = System.Convert.ToByte(colorString.Substring(0, 2), 16);
		
		// g
		byte byteG = System.Convert.ToByte(colorString.Substring(2, 2), 16);
		
		// b
		byte byteB = System.Convert.ToByte(colorString.Substring(4, 2), 16);
		
		outColor.r = byteR / (float)255;
		outColor.g = byteG / (float)255;
		outColor.b = byteB / (float)255;

		return outColor;
	}
}
