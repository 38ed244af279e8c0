/*
 * Shows a store pack entry: its name, up to one icon per slot, and, for limited packs, either a
 * live countdown or the stock count. Update counts the remaining time down locally each frame and
 * tells the controller once it has run out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Esta clase sirve unicamente para controlar la visulización en el
/// talón de cada uno de las entradas mostradas en la sección de tienda.
/// </summary>
public class WidgetsPackTienda : MonoBehaviour 
{
    public UILabel lbNombre;
    public List<GameObject> txObjetos;
    public GUITiendaPacks Controller;
    public GameObject bkEspecial;
    public UILabel lbEspecial;
    public UISprite spRelojEspecial;

    private PackTienda pack;
    private TimeSpan restante;

    public void Asignar(PackTienda setpack)
    {
        this.pack = setpack;
        this.lbNombre.text = this.pack.nombre;

        int numPack = 0;
        foreach (GameObject obj in this.txObjetos) {
            if (numPack < this.pack.objetos.Count)
            {
                UIRemoteTexture tex = obj.GetComponentInChildren<UIRemoteTexture>();
				tex.LoadTexture(Config.CDN, this.pack.objetos[numPack].imagen);
            }
            // Slots beyond the pack's item count are hidden.
            NGUITools.SetActive(obj.gameObject, (numPack < this.pack.objetos.Count));
            numPack++;
        }
		
		NGUITools.SetActive(bkEspecial, pack.IsLimitado());
		if (pack.IsLimitado()) {
			restante = this.pack.GetTiempoRestante();
			NGUITools.SetActive(spRelojEspecial.gameObject, pack.IsEdicionLimitadaTiempo());
			if (pack.IsEdicionLimitadaTiempo()) {
				ActualizarTiempo();
			} else {
				ActualizarStock();
			}
		}
    }

    public void OnDetalles()
    {
        Controller.OnDetalles(pack);
    }

	public void Update()
	{
		if (pack != null && pack.IsEdicionLimitadaTiempo()) {
			// Converts seconds to ticks at 10,000,000 per second, so a 0.02 second frame removes
			// 200,000 ticks.
			this.restante -= new TimeSpan((long)(Time.deltaTime * 10000000f));
			ActualizarTiempo();
		}
	}

	private void ActualizarTiempo()
	{
		this.lbEspecial.text = this.restante.ToStringFormatShort();
		
		// Runs on every call while time is at or below zero, so Caducado is called each frame from
		// then on.
		if (this.restante <= TimeSpan.Zero) {
			this.Controller.Caducado(this.pack);
		}
	}

	private void ActualizarStock()
	{
		// Stock 7 shows as 7 Unds.
		this.lbEspecial.text = string.Format("{0} Unds", this.pack.stock);
	}
}
