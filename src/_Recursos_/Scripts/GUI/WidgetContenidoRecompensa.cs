/*
 * Fills one reward entry. An item reward hides every upgrade row and loads the item's image from
 * the CDN. Other rewards show the amount with a plus sign, and level-up rewards also choose a
 * texture for an amount of 1 or 2.
 */
using UnityEngine;
using System;

public class WidgetContenidoRecompensa : MonoBehaviour 
{
    public UILabel LabelCantidad;
    public UITexture Textura;
    public UIRemoteTexture TexturaRemota;
    public WidgetMejora[] WidgetsMejora;

    [Serializable]
    public class WidgetMejora
    {
        public GameObject Contenedor;
        public UISprite Icono;
        public UILabel Label;
    }

    public void Configurar(EfectoRecompensaGenerico.ContenidoRecompensa contenido)
    {
        if(contenido.Tipo ==  EfectoRecompensaGenerico.TipoRecompensa.RecompensaItem)
        {
            ConfigurarItem(contenido.ItemRecompensa);
        }
        else
        {
            if (LabelCantidad != null)
            {
                // "N0" adds group separators and no decimals, so 12500 shows as "+12,500" in an
                // English culture.
                LabelCantidad.text = "+" + contenido.Cantidad.ToString("N0");
            }



            if (contenido.Tipo ==  EfectoRecompensaGenerico.TipoRecompensa.RecompensaSubida)
            {
                // Amounts other than 1 or 2 leave the texture unchanged.
                switch (contenido.Cantidad)
                {
                    case 1:
                        Textura.mainTexture = Resources.Load<Texture2D>("Texturas/Recompensas/recompensa_ascender1");
                        break;
                    case 2:
                        Textura.mainTexture = Resources.Load<Texture2D>("Texturas/Recompensas/recompensa_ascender2");
                        break;
                }
            }
        }

    }

    void ConfigurarItem(Item item)
    {

        if (item == null) {
            PRINOTRADebug.LogWarning("ConfigurarItem: Item es null ");
            return;
        }

        // Every upgrade row is hidden for item rewards.
        for (int i = 0; i < WidgetsMejora.Length; i++)
        {
            WidgetMejora widgetMejora = WidgetsMejora[i];
            NGUITools.SetActive(widgetMejora.Contenedor, false);

        }



        // An item with no image leaves the remote texture as it was.
        if (item.imagen != null)
        {
            TexturaRemota.LoadTexture(Config.CDN, item.imagen);
        }
    }
}
