/*
 * Binds one upgrade row of the item-upgrade screen, made of a slider, a value label, an icon and
 * add and delete buttons, to a DatoIncremento or to nothing. SetInicial binds the starting
 * attribute and records whether the row began empty, and Reset returns the slider to zero and sets
 * which widgets are visible. OnAgregar and OnBorrar fill or clear the row later. The slider maps
 * to whole levels from 0 to 10, and the cost grows with both the chosen levels and the attribute's
 * existing upgrade level.
 */
using System;
using System.Linq;
using UnityEngine;





[Serializable]
public class WidgetsSliderMejoraItem
{
	public UISlider sldIncremento;
	public UILabel lbSldValorIncremento;
	public UISprite spSldIncremento;
	public UISprite spFondoSldIncremento;
	public GameObject btnBorrar;
	public GameObject btnAgregar;
	
	[HideInInspector]
	public bool startsEmpty = false;
	
	[HideInInspector]	
	public bool isEmpty 
	{
		get
		{
			return Atributo == null;
		}
	}
	
	[HideInInspector]
	public DatoIncremento Atributo = null;
	
	public int GetValue()
	{
		// The slider value runs from 0 to 1 and is truncated after scaling, so 0.37 gives 3.
		return (int)(sldIncremento.sliderValue * 10f);
	}

	private System.Collections.Generic.Dictionary<string, Color> coloresSlider;
	
	public WidgetsSliderMejoraItem() 
	{
		// Colours are keyed by attribute name, but Set reads only "default", so every background
		// ends up black.
		coloresSlider = new System.Collections.Generic.Dictionary<string, Color>();
		coloresSlider.Add("ataque", new Color(0.91f,0.15f,0.17f));
		coloresSlider.Add("defensa", new Color(0.98f,0.72f,0.24f));
		coloresSlider.Add("moral", new Color(0.39f,0.37f,0.66f));
		coloresSlider.Add("tecnica",new Color(0.35f,0.52f,0.23f) );
		coloresSlider.Add("velocidad",new Color(0.03f,0.67f,0.79f) );
		coloresSlider.Add("energia",new Color(0.96f,0.42f,0.14f) );
		coloresSlider.Add("default", new Color(0f,0f,0f));
	}
	
	
	public void Set(EJugadorCaracteristicas Atributo)
	{
		// The icon name is the attribute's enum name lower-cased and appended to the
		// "icono-habilidad-" prefix.
		spSldIncremento.spriteName = "icono-habilidad-" + Atributo.ToString().ToLower();
		spFondoSldIncremento.color = coloresSlider["default"];
	}
	
	public void SetInicial(DatoIncremento dato)
	{
		if (dato != null)
        {
			this.Set(dato.Atributo);
			this.Atributo = dato;
        }
		else
        {
			this.Atributo = null;
        }
		
		// This flag alone decides whether Reset shows the add button. A row bound at start
		// therefore shows no add button after OnBorrar.
		startsEmpty = dato == null;
		
		Reset();
	}
	
	public void Reset()
	{
		sldIncremento.sliderValue = 0;
		OnChange();
		NGUITools.SetActive(btnBorrar, false);
		NGUITools.SetActive(btnAgregar, startsEmpty);
		
		// The slider is hidden whenever no attribute is bound.
		NGUITools.SetActive(sldIncremento.gameObject, !isEmpty);
	}
	
	public void OnBorrar()
	{
		Atributo = null;
		
		Reset();
	}
	
	public void OnAgregar(DatoIncremento incremento)
	{
		Set(incremento.Atributo);
		Atributo = incremento;
		sldIncremento.sliderValue = 0;
		OnChange();
		NGUITools.SetActive(btnBorrar, true);
		NGUITools.SetActive(btnAgregar, false);
		NGUITools.SetActive(sldIncremento.gameObject, true);
	}
	
	public void OnChange()
	{
		if (Atributo != null)
		{
			// Shows the existing level plus the chosen levels, so Mejora 4 with the slider at 0.3
			// shows "+7".
			lbSldValorIncremento.text = "+" +  (GetValue() + Atributo.Mejora);
			UtilidadesNGUI.PlayAllTweens(lbSldValorIncremento.gameObject, true, true);
		}
	}
	
	public int GetCosteMejora()
	{
		if (isEmpty)
			return 0;
		
		double costeBase 		= Config.Configuracion.costebasemejoraobjetos;
		double coefMejora 		= GetValue();
		double nivelMejoraActual= Atributo.Mejora;
		// A configured step of 0 is replaced by 1 to avoid dividing by zero. For example, with
		// base 100, slider 3, Mejora 6 and step 4, the factor is 1.5 and the cost is 450. Below
		// one step the factor stays at 1.
		double factorIncremento = Math.Max(1, nivelMejoraActual / (Config.Configuracion.incrementocostemejoraobjeto == 0 ? 1 : Config.Configuracion.incrementocostemejoraobjeto));
	
		double tmp 				= coefMejora * costeBase * factorIncremento;
		// Fractional costs are rounded up, so 112.5 becomes 113.
		return (int)Math.Ceiling(tmp);
	}
	
	public bool isAtributoMejorado(EJugadorCaracteristicas atributo)
	{
		if (isEmpty)
			return false;
		
		return atributo == Atributo.Atributo;
	}
}
