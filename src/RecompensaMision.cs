/*
 * A mission reward: amounts of several resources plus lists of items and materials.
 */
using System.Collections.Generic;

public class RecompensaMision
{
	public int creditos;

	public int escudos;

	public int fama;

	public int tickets;

	public int energia;

	public int phabilidad;

	public int subidaDivision;

	public List<Item> objetos;

	public List<MaterialInventario> materiales;

	/// <summary>
	/// Counts each positive amount as one reward and each item or material on its own. For example,
	/// 100 credits, 5 fame and two items give 4.
	/// </summary>
	public int NumRecompensas
	{
		get
		{
			int num = 0;
			if (creditos > 0)
			{
				num++;
			}
			if (escudos > 0)
			{
				num++;
			}
			if (fama > 0)
			{
				num++;
			}
			if (tickets > 0)
			{
				num++;
			}
			if (energia > 0)
			{
				num++;
			}
			if (phabilidad > 0)
			{
				num++;
			}
			if (subidaDivision > 0)
			{
				num++;
			}
			if (objetos != null)
			{
				num += objetos.Count;
			}
			if (materiales != null)
			{
				num += materiales.Count;
			}
			return num;
		}
	}
}
