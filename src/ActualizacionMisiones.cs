/*
 * Carries an updated list of missions, held in its one public field.
 */
using System.Collections.Generic;
using BelreVex;

public class ActualizacionMisiones
{
	public List<Mision> misionesactualizadas;
}
