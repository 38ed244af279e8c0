using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The information of the shield in a data model suitable for serialization to JSON.
/// </summary>
[Serializable]
public class InfoEscudoConfigurable {

	[Serializable]
	public class ColorEscudoConfigurable {
		public int r;
		public int g;
		public int b;
		public float a;

		/// <summary>
		/// Each channel is divided by 256, so 128 gives 0.5. Alpha is already in the 0 to 1 range
		/// and passes through unchanged.
		/// </summary>
		public Color GetColor() {
			return new Color(r / 256.0f, g / 256.0f, b / 256.0f, a);
		}

	}

	[Serializable]
	public class AdornoEscudoConfigurable {
		public float x;
		public float y;
		public int z;
		public int id;
	}


	public int tipo = 1;
	public int forma = 1;
	public int fondo = 1;
	public int borde = 1;
	public ColorEscudoConfigurable colorforma;
	public ColorEscudoConfigurable colorfondo;

	public List<AdornoEscudoConfigurable> adornos;
}
