/*
 * Shows one mission row: Asignar stores the mission and fills the title, text and reward widget. A
 * click queues a rewards dialog for that mission, with the mission's OnCambiarSeccion as the
 * callback.
 */
using System;
using JsonFx.Json;
using UnityEngine;
using PRINOTRAAppStore;

public class MisionListada : MonoBehaviour
{
    public WidgetsMision widgets;
    public Mision misionActual;

    public void Asignar(Mision mision)
    {
        misionActual = mision;
        widgets.lbTitulo.text = mision.titulo;
        widgets.lbTexto.text = mision.texto;

        widgets.widgetsRecompensas.Configurar(mision.recompensa.escudos, mision.recompensa.creditos,mision.recompensa.fama,
            mision.recompensa.tickets,mision.recompensa.energia, mision.recompensa.objetos, mision.recompensa.materiales, true, 0f,.2f);

    }

    public void OnClick()
    {
        ColaMensajes.EncolarMensajeObtencionesMisiones(misionActual, misionActual.OnCambiarSeccion,true);
    }

}
[System.Serializable]
public class WidgetsMision
{
    public UILabel lbTitulo;
    public UILabel lbTexto;
    public UISprite spFondo;
    public UIBloqueRecompensas widgetsRecompensas;
}
