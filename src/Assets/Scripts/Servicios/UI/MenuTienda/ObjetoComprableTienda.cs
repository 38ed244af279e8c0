/*
 * Renders one shop slot for an Item: its name, credit and shield prices, limited-edition details,
 * a level lock and icons loaded from Config.CDN. ActualizarComponenteSlot(Item) stores the item
 * and, for time-limited editions, starts a countdown. Update decrements that countdown every frame
 * and displays it, and when it reaches zero the GUITiendaObjetos controller is told the item
 * expired. Purchase and click events are passed on to that same controller.
 */
using System;

using UnityEngine;

[System.Serializable]
public class WidgetsObjetoTienda
{
    public UILabel lbNombre;
	public UISprite spFondo;
	public UISprite spFondoEscudos;
	public UIRemoteTexture spIconoItem;
	public GameObject BloqueNivel;
	public UILabel lbNivelBloqueo;
	public GameObject btnComprar;
	public GameObject CosteEscudos;
	public UILabel lbCosteEscudos;
	public GameObject CosteDinero;
	public UILabel lbCosteDinero;
	public GameObject CosteEscudosOld;
	public UILabel lbCosteEscudosOld;
	public GameObject CosteDineroOld;
	public UILabel lbCosteDineroOld;
	public UIRemoteTexture spIconoEscudos;
	public GameObject TiempoLimitado;
	public UILabel lbTiempoLimitado;
	public UILabel lbCantidadLimitada;
	public UILabel lbEdicionLimitada;
	public UIIncrementos incrementos;
	public GameObject AnimPersonalizada;
}

public class ObjetoComprableTienda : MonoBehaviour {

    public WidgetsObjetoTienda widgets;

    public GUITiendaObjetos Controlador;

    public Item objetoMostrado;

    /// <summary>
    /// Time left for a time-limited item; it is set only when such an item is assigned.
    /// </summary>
    private System.TimeSpan restante;

    public Color ColorOfertaEspecial;
    public Color ColorOfertaEspecialH;

    public Color ColorOfertaPersonalizada;
    public Color ColorOfertaPersonalizadaH;

    public void ActualizarComponenteSlot(Item objeto)
    {
        objetoMostrado = objeto;

        if (objetoMostrado.IsEdicionLimitadaTiempo())
        {
            // TimeSpan(0, 0, s) is s seconds, so a timeleft of 90 becomes 00:01:30.
            restante = new System.TimeSpan(0, 0, objeto.timeleft);
        }

        ActualizarComponenteSlot();
    }

    public void ActualizarComponenteSlot()
    {
        bool isEdicionLimitada = objetoMostrado.IsEdicionLimitada();

        // Nombre objeto
        widgets.lbNombre.text = objetoMostrado.nombre.ToUpper();
		// The shield background follows the shield price only for regular items; limited editions
		// leave it unchanged.
		if(!isEdicionLimitada)
		{
			NGUITools.SetActive(widgets.spFondoEscudos.gameObject, objetoMostrado.costeEscudos != 0);
		}
		// Coste
        NGUITools.SetActive(widgets.CosteDinero, (objetoMostrado.costeCreditos != 0));
        NGUITools.SetActive(widgets.CosteEscudos, objetoMostrado.costeEscudos !=0);
        // N0 gives whole numbers with the current culture's grouping, for example 1500 shown as
        // 1,500 under English settings.
        widgets.lbCosteDinero.text = objetoMostrado.costeCreditos.ToString("N0");
        widgets.lbCosteEscudos.text = objetoMostrado.costeEscudos.ToString("N0");
        
        // Ponemos precios antiguos si los hay
        if (isEdicionLimitada)
        {
            // Limited editions also show their earlier prices, each one only when it is nonzero.
            NGUITools.SetActive(widgets.CosteDineroOld, objetoMostrado.oldcosteDinero != 0);
            NGUITools.SetActive(widgets.CosteEscudosOld, objetoMostrado.oldcosteEscudos != 0);
            widgets.lbCosteDineroOld.text = objetoMostrado.oldcosteDinero.ToString("N0");
            widgets.lbCosteEscudosOld.text = objetoMostrado.oldcosteEscudos.ToString("N0");

            // Bloqueo por stock
            if (objetoMostrado.IsEdicionLimitadaStock())
            {
                // Stock-limited items show the remaining units and hide the countdown; other
                // limited editions show the countdown instead.
                NGUITools.SetActive(widgets.lbCantidadLimitada.gameObject, true);
                NGUITools.SetActive(widgets.TiempoLimitado, false);

                widgets.lbCantidadLimitada.text = string.Format("{0} Unds", objetoMostrado.stock);
            }
            else
            {
                NGUITools.SetActive(widgets.lbCantidadLimitada.gameObject, false);
                NGUITools.SetActive(widgets.TiempoLimitado, true);

                widgets.lbTiempoLimitado.text = restante.ToStringFormatShort();
            }

            // Estilo de compra
            UIButtonColor color = GetComponent<UIButtonColor>();
            // Personalised offers and other limited editions get their own background and hover
            // colours; the hover colour is set only when a UIButtonColor is on this object.
            if (objetoMostrado.IsPersonalizado())
            {

                widgets.spFondo.color = ColorOfertaPersonalizada;
                if (color)
                {
                    color.hover = ColorOfertaPersonalizadaH;
                }

                NGUITools.SetActive(widgets.AnimPersonalizada, true);
                widgets.lbEdicionLimitada.text = I18N.GetString("tienda_edicionpersonalizada").ToUpper();
            }
            else
            {
                widgets.spFondo.color = ColorOfertaEspecial;
                if (color)
                {
                    color.hover = ColorOfertaEspecialH;
                }

                NGUITools.SetActive(widgets.AnimPersonalizada, false);
                widgets.lbEdicionLimitada.text = I18N.GetString("tienda_edicionlimitada").ToUpper();
            }
        }


        // Bloqueo de nivel
        NGUITools.SetActive(widgets.BloqueNivel, (objetoMostrado.nivel > DatosJugador.Jugador.recursos.nivel));
        widgets.lbNivelBloqueo.text = I18N.GetString("nivel").ToUpper() + " " + objetoMostrado.nivel.ToString();

        // Imagen item
        if (objetoMostrado.imagen != null)
        {
            widgets.spIconoItem.LoadTexture(Config.CDN, objetoMostrado.imagen);
        }

        widgets.spIconoEscudos.LoadTexture(Config.CDN, Config.Imagenes.iconoescudo);
    }

    public void Resaltar(bool on)
	{
	}

	public void OnComprar ()
	{
        Controlador.ComprarItem(objetoMostrado);
	}
	
	/// <summary>
	/// Passes this view itself to the controller rather than only the item.
	/// </summary>
	public void OnClick()
    {
        Controlador.ProbarItem(this);
    }

    public void Update()
    {
        if (objetoMostrado != null && objetoMostrado.IsEdicionLimitadaTiempo())
        {
            // Time.deltaTime is in seconds and one tick is 100 ns, so a 0.02 s frame subtracts
            // 200000 ticks.
            restante -= new System.TimeSpan((long)(Time.deltaTime * 10000000));
            widgets.lbTiempoLimitado.text = restante.ToStringFormatShort();
            // Caducado is called on every frame in which the time left is zero or less.
            if (restante <= System.TimeSpan.Zero)
            {
                Controlador.Caducado(objetoMostrado);
            }
        }
    }
}
