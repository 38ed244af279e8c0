/*
 * Holds the player's resource counters and level data, and keeps a per-slot "new object" flag in
 * PlayerPrefs. SaveNewItems writes flags for the slots marked in newobjects,
 * CheckNewItemsInCategory reads one back and ClearNewItems deletes them all. A private level-up
 * flag is read once through LevelUpFlag and can be carried over from a previous instance.
 */
using System.Collections.Generic;
using BelreVex;
using UnityEngine;

public class Jugador_Recursos
{
	public class NewObjects
	{
		public bool camiseta;

		public bool pantalon;

		public bool medias;

		public bool balon;

		public bool botas;

		public bool AvailableNew => camiseta || pantalon || medias || balon || botas;
	}

	public int creditos;

	public int escudos;

	public int energiaactual;

	public int energia;

	public float segundosnextenergia;

	public int ticketsactual;

	public int ticketsmaxima;

	public float segundosnextticket;

	public int fama;

	public int famasnivel;

	public int famanivel;

	public int nivel;

	public int tipoofertatienda;

	public long ofertaespecial;

	public int phabilidad;

	public bool levelup;

	private bool _levelUpFlag;

	public NewObjects newobjects;

	public int coinsearned;

	private static Dictionary<EInventarioSlot, string> newObjectKeys = new Dictionary<EInventarioSlot, string>
	{
		{
			EInventarioSlot.Camiseta,
			"BeALegendFootball.NewObject.Camiseta"
		},
		{
			EInventarioSlot.Pantalon,
			"BeALegendFootball.NewObject.Pantalon"
		},
		{
			EInventarioSlot.Medias,
			"BeALegendFootball.NewObject.Medias"
		},
		{
			EInventarioSlot.Botas,
			"BeALegendFootball.NewObject.Botas"
		},
		{
			EInventarioSlot.Balon,
			"BeALegendFootball.NewObject.Balon"
		}
	};

	/// <summary>
	/// Reading clears the flag, so only the first read after it is set returns true.
	/// </summary>
	public bool LevelUpFlag
	{
		get
		{
			bool result = _levelUpFlag;
			_levelUpFlag = false;
			return result;
		}
	}

	public bool IsZero()
	{
		return nivel == 0;
	}

	/// <summary>
	/// Does nothing when newobjects is null. Unmarked slots keep any flag they already had, because
	/// only set flags are written.
	/// </summary>
	public void SaveNewItems()
	{
		if (newobjects != null)
		{
			if (newobjects.camiseta)
			{
				PlayerPrefs.SetInt(newObjectKeys[EInventarioSlot.Camiseta], 1);
			}
			if (newobjects.pantalon)
			{
				PlayerPrefs.SetInt(newObjectKeys[EInventarioSlot.Pantalon], 1);
			}
			if (newobjects.medias)
			{
				PlayerPrefs.SetInt(newObjectKeys[EInventarioSlot.Medias], 1);
			}
			if (newobjects.botas)
			{
				PlayerPrefs.SetInt(newObjectKeys[EInventarioSlot.Botas], 1);
			}
			if (newobjects.balon)
			{
				PlayerPrefs.SetInt(newObjectKeys[EInventarioSlot.Balon], 1);
			}
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Returns false for a slot with no key in the map, and for a key never saved, through the
	/// default of 0.
	/// </summary>
	public bool CheckNewItemsInCategory(EInventarioSlot category)
	{
		if (newObjectKeys.ContainsKey(category))
		{
			return PlayerPrefs.GetInt(newObjectKeys[category], 0) != 0;
		}
		return false;
	}

	public void ClearNewItems()
	{
		foreach (string value in newObjectKeys.Values)
		{
			PlayerPrefs.DeleteKey(value);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reading old.LevelUpFlag also clears it on old. If it was set, this instance takes old's
	/// newobjects and adds old's coinsearned; otherwise the flag starts from levelup.
	/// </summary>
	public void TransferLevelUpStatusFrom(Jugador_Recursos old)
	{
		if (old.LevelUpFlag)
		{
			_levelUpFlag = true;
			newobjects = old.newobjects;
			coinsearned += old.coinsearned;
		}
		else
		{
			_levelUpFlag = levelup;
		}
	}
}
