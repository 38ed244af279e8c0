using System.Collections.Generic;
using System;

public class IndiceCrafting {
	public List<RecetaObjeto> recetasObjetos;

	public IndiceCrafting () {
		recetasObjetos = new List<RecetaObjeto>();
	}

	//realiza el descuento de los materiales utilizados por una receta en el indice actual
	public void ConsumirMateriales(RecetaObjeto recetaFabricada) {
		foreach(RecetaObjeto recObj in recetasObjetos) {
			recObj.ConsumirMateriales(recetaFabricada);
		}
	}

	//devuelve true si hay receta apta para usar
	public bool HayRecetasFabricables() {
		foreach(RecetaObjeto recObj in recetasObjetos) {
			//si la receta no esta en fabricación, y el usuario tiene suficientes materiales para fabricarla
			if(recObj.tiempofabricacion == null && recObj.MaterialesSuficientes()) {
				return true;
			}
		}
		return false;
	}

	//devuelve true si se está fabricando algún objeto
	public bool HayRecetasEnFabricacion() {
		foreach(RecetaObjeto recObj in recetasObjetos) {
			if(recObj.tiempofabricacion != null) {
				return true;
			}
		}
		return false;
	}
	
	//devuelve el n recetas que están terminadas
	public int GetCountRecetasFabricadas() {
		int cont = 0;
		foreach(RecetaObjeto recObj in recetasObjetos) {
			// This compares against the local clock, matching how ProcesarDatos fills
			// finalfabricacion. Recipes whose data was never processed are not counted.
			if(recObj.finalfabricacion != null && recObj.finalfabricacion < DateTime.Now) {
				cont ++;
			}
		}
		return cont;
	}
}

//una receta de fabricación
public class RecetaObjeto {
	public int idReceta;

	public bool comprada; //false si aún hay que comprarla (por costereceta escudos) para fabricar

	public int costereceta;

	public int idResultado;

	public string nombreResultado;

	public ImagenCacheable imagen;
	public List<MaterialInventario> componentes;

	public float vo;

	public bool unico;

	public Nullable<int> tiempofabricacion; //nulo si no está en fabricación, si no los segundos que faltan para fabricarse

	public Nullable<DateTime> finalfabricacion;//fecha limite que tiene el servidor computado (no el local)

	public int costefabricacion;//coste de fabricar el objeto en escudos

	public int costeAcelerar;//cuesta acelerar la fabricación

	public int costeComprarComponentesYFabricar; //comprar los que faltan y fabricar en un paso

	public Incremento incrementos; //los puntos y las estrellas que vale el objeto

	public int idcategoria; //id categoria para EInventarioSlot
	
	//categoría como EInventarioSlot
	public EInventarioSlot slot {
		get {
			// The value is cast without a range check, so an unknown idcategoria yields an
			// undefined slot value.
			return (EInventarioSlot) idcategoria;
		}
	}

	public DatoIncremento GetIncrementoBase(int index) {
		if(incrementos == null) {
			return null;
		}
		return incrementos.GetIncremento(index);
	}

	//comprueba si en los componentes hay suficientes materiales para fabricarla o no
	public bool MaterialesSuficientes() {
		// A recipe with no components always counts as having enough materials.
		bool bRet = true;
		foreach(MaterialInventario mat in componentes) {
			//si el numero de objetos disponibles del usuario es menor al que necesitamos lo devolvemos falso
			if(mat.cantidad > mat.disponibles) {
				bRet = false;
				break;
			}
		}
		return bRet;
	}


	public int EscudosNecesariosParaComprarSegunDisponibles() {
		float valor = 0;
		foreach(MaterialInventario mat in componentes) {
			int requeridos = mat.cantidad - mat.disponibles;
			if(requeridos < 0) {
				requeridos = 0;
			}
			//cada uno vale su cantidad restante * su VO
			valor += (mat.vo  * requeridos);
		}
		// The shortfall per material is cantidad minus disponibles, floored at 0, and each unit
		// costs its vo. The sum is scaled by the shield ratio and rounded up. For example, 2 units
		// at vo 1.5 plus 1 at vo 4 comes to 7, and with a ratio of 0.5 that gives 3.5, which
		// becomes 4. This needs Config.Configuracion to be loaded.
		return (int) Math.Ceiling( valor * Config.Configuracion.ratioescudosporvalorobjeto );
	}
	
	public int EscudosNecesariosParaTermnarFabricacionYa() {
		return costeAcelerar;
	}

	//obtiene un componente por posicion
	public MaterialInventario GetComponente(int i) {
		// An index past the end gives null instead of throwing.
		if(i < componentes.Count) {
			return componentes[i];
		}
		return null;
	}

	//consume una receta de la lista de materiales de esta receta
	public void ConsumirMateriales(RecetaObjeto fabricada) {
		// Every recipe in the index runs this, including the fabricated one. Each component
		// sharing an iditem with the fabricated recipe loses that recipe's cantidad, floored at 0.
		// For example, 5 available and 3 used leaves 2, while 5 available and 7 used leaves 0.
		// This keeps HayRecetasFabricables in line with what is left.
		foreach(MaterialInventario material in componentes) {
			foreach(MaterialInventario matfab in fabricada.componentes) {
				//si el material de la lista coincide con el material consumido
				if(matfab.iditem == material.iditem) {
					//actualizamos sus disponibles
					material.disponibles -= matfab.cantidad;
					material.disponibles = material.disponibles >= 0 ? material.disponibles : 0;
				}
			}
		}
	}

	//datos de fabricacion
	public void ProcesarDatos() {
		// ProcesarDatos must run after the data arrives. The end time is the local current time
		// plus the remaining seconds, and it is cleared when nothing is being fabricated.
		if(tiempofabricacion != null) {
			finalfabricacion = DateTime.Now.AddSeconds((double) this.tiempofabricacion);
		} else {
			finalfabricacion = null;
		}
	}
}
