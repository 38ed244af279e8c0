using System.Collections.Generic;

//el resultado estándar de las operaciones de crafting (fabricación, día de recogida...)
public class ResultadoCrafting {
	/// <summary>
	/// The recipe index and the inventory as they stand after the operation.
	/// </summary>
	public IndiceCrafting recetario;

	public Inventario inventario;

	//numero de objetos que no se han recogido porque no cabían
	public int nocaben;

	//misiones actualizadas (si es el caso)
	public List<Mision> misionesactualizadas;
}
