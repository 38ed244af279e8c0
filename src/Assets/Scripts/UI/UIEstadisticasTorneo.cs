/*
 * Fills the tournament summary with up to four bonus rows: result, goals, winning streak and total
 * wins. Actualizar picks the result sprite and text, then passes each row to ActualizarPagina.
 * That method hides rows whose bonus is zero and otherwise writes the description and the bonus
 * into child labels found by name.
 */
using UnityEngine;

public class UIEstadisticasTorneo : MonoBehaviour {

    public string SpriteVictoria;
    public string SpriteEmpate;
    public string SpriteDerrota;

    public GameObject PaginaVictoria;
    public GameObject PaginaGoles;
    public GameObject PaginaVictoriasSeguidas;
	public GameObject PaginaVictoriasTotales;

	public enum Resultado {VICTORIA, EMPATE, DERROTA};

    #region INITIALIZATION

    // Use this for initialization
    void Start () {
	
	}

    #endregion // INITIALIZATION

    #region DATA_AND_VIEW

    /// <summary>
    /// LabelDesc gets formato applied to total and LabelPuntos gets the bonus with a plus sign,
    /// both upper-cased, so a bonus of 5 shows +5. A bonus of 0 hides the page.
    /// </summary>
    private void ActualizarPagina(GameObject pagina, int total, int bonus,string formato)
    {

		if(bonus != 0)
		{	
	        NGUITools.SetActive(pagina, true);

	        UILabel[] labels = pagina.GetComponentsInChildren<UILabel>();
	        int i;
	        for(i = 0; i < labels.Length; i++)
	        {
	            switch (labels[i].name)
	            {
	                case "LabelDesc":
	                    labels[i].text = string.Format(formato, total).ToUpper();
	                    break;
	                case "LabelPuntos":
	                    labels[i].text = string.Format("+{0}", bonus).ToUpper();	
	                    break;
	            }

	        }
		}
		else
		{
			NGUITools.SetActive(pagina, false);
		}
    }

    public void Actualizar(Resultado resultado, int bonus_victoria, int goles, int bonus_goles, int victorias_seguidas, int bonus_victorias_seguidas, int victorias_totales, int bonus_victorias_totales)
    {

        UISprite spr = PaginaVictoria.GetComponentInChildren<UISprite>();

		// The result text stays empty when PaginaVictoria has no UISprite, since sprite and text
		// are set together.
		string resString = string.Empty;
		
        //Resultado
        if (spr != null)
        {
            switch (resultado)
            {
                case Resultado.DERROTA:
                    spr.spriteName = SpriteDerrota;
					resString = I18N.GetString("finalreto_torneos_resultado_derrota");
                    break;
                case Resultado.VICTORIA:
					resString = I18N.GetString("finalreto_torneos_resultado_victoria");
                    spr.spriteName = SpriteVictoria;
                    break;
                case Resultado.EMPATE:
                    resString = I18N.GetString("finalreto_torneos_resultado_empate");
                    spr.spriteName = SpriteEmpate;
                    break;
            }
        }

		string golesString = I18N.GetString("finalreto_torneos_goles");
		string victoriasSeguidasString = I18N.GetString("finalreto_torneos_racha");
		string victoriasTotalesString = I18N.GetString("finalreto_torneos_totales");

		// The result row passes total 0, so its text is just the localized result. The streak and
		// total rows append the count, so 3 wins in a row adds (3).
		ActualizarPagina(PaginaVictoria, 0, bonus_victoria, resString);
		ActualizarPagina(PaginaGoles, goles, bonus_goles, golesString);
		ActualizarPagina(PaginaVictoriasSeguidas, victorias_seguidas, bonus_victorias_seguidas, victoriasSeguidasString + " ({0})");
		ActualizarPagina(PaginaVictoriasTotales, victorias_totales, bonus_victorias_totales, victoriasTotalesString + " ({0})");

    }


    #endregion // DATA_AND_VIEW
}
