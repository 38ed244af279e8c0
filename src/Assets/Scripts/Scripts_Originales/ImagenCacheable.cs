/*
 * Plain data pairing a path string with an integer version number.
 */
using UnityEngine;

public class ImagenCacheable
{
	public string ruta;
	public int version;
}
