/*
 * Keeps the player's missions. ProcesarMisiones merges a received list by id, adding unknown ones
 * as new and updating the text of known ones. GetNuevasCount counts the new ones, and
 * PopMisionNueva returns the first of them and clears its flag.
 */
using System.Collections.Generic;

public class Misiones
{
	public List<Mision> listado;

	public Misiones()
	{
		listado = new List<Mision>();
	}

	public int GetNuevasCount()
	{
		int num = 0;
		foreach (Mision item in listado)
		{
			if (item.nueva)
			{
				num++;
			}
		}
		return num;
	}

	public Mision PopMisionNueva()
	{
		foreach (Mision item in listado)
		{
			if (item.nueva)
			{
				item.nueva = false;
				return item;
			}
		}
		return null;
	}

	public void ProcesarMisiones(List<Mision> nuevoListado)
	{
		foreach (Mision item in nuevoListado)
		{
			Mision mision = listado.Find((Mision obj) => obj.id == item.id);
			if (mision == null)
			{
				item.nueva = true;
				listado.Add(item);
				continue;
			}
			mision.texto = item.texto;
			mision.titulo = item.titulo;
		}
	}
}
