/*
 * Fills a reward panel with currency amounts and item slots, and can fade the entries in one after
 * another. Each Configurar call sets every entry: positive amounts show as "+N", and the others
 * are hidden or shown as "-" depending on forceHide. Materials fill the wgItems slots first and
 * objects continue after them. The layout refresh is deferred through LateUpdate to a coroutine
 * that runs at the end of the frame. The overload that takes a RecompensaTrabajo turns its items
 * into materials and adds skill points after the other entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRINOTRA;
using UnityEngine;

[Serializable]
public class WidgetsElementosBasico {
	public GameObject goElemento;
	public UILabel lbTexto;
	public UILabel lbNombre;
	public UISprite spIcono;
	public UIRemoteTexture spIconoR;
	public UISprite spFondo;
}

public class UIBloqueRecompensas : MonoBehaviour {

	public GameObject Creditos;
	public UILabel lbCreditos;
	public GameObject Escudos;
	public UILabel lbEscudos;
	public GameObject Fama;
	public UILabel lbFama;
	public GameObject PuntosHabilidad;
	public UILabel lbPuntosHabilidad;
	public GameObject Tickets;
	public UILabel lbTickets;

	public GameObject Energia;
	public UILabel lbEnergia;
	

	/// <summary>
	/// The fixed item slots; entries beyond their count are not shown.
	/// </summary>
	public WidgetsElementosBasico[] wgItems;

    private UITable tbRecompensas;
    private UIGrid grRecompensas;
	/// <summary>
	/// Set by Configurar and picked up in LateUpdate, so several calls in one frame lead to a
	/// single reposition.
	/// </summary>
	private bool repositionNow = false;

	private float animDuration = 0.4f;

    private void Awake()
    {
        tbRecompensas = gameObject.GetComponentInChildren<UITable>();
        grRecompensas = gameObject.GetComponentInChildren<UIGrid>();
    }
	
	private void FadeInWidget(UIWidget widget, float delay, float from, float to, float duration)
	{
		// Alpha is set at once so the widget stays invisible during the delay before the tween
		// starts.
		widget.alpha = from;
		Hashtable ht = new Hashtable();
		ht["from"] = from;
		ht["to"] = to;
		ht["delay"] = delay;
		ht["time"] = duration;
		ht["onupdate"] = (Action<object>)(x =>
		{
			widget.alpha = (float) x;
		});
		iTween.ValueTo(widget.gameObject, ht);
	}

    public float Configurar(int escudos, int dinero, int fama, int tickets, int energia, List<Item> objetos, List<MaterialInventario> materiales, bool forceHide = true, float animDelay = 0.0f, float interDelay = 0.2f)
    {
        if (tbRecompensas == null)
        {
            tbRecompensas = gameObject.GetComponent<UITable>();
        }

		// Each entry that is shown gets the current delay and pushes it on by interDelay, so the
		// entries fade in one after another.
		float curDelay = animDelay;


        if (dinero > 0)
        {
            // N0 adds group separators and no decimals, so 1500 is shown as "+1,500" under an
            // English culture.
            lbCreditos.text = "+" + dinero.ToString("N0");
            NGUITools.SetActive(Creditos, true);
			// Fades happen only for a positive animDelay; with 0 nothing fades and the method
			// returns 0.
			if(animDelay > 0.0f) {
				FadeInWidget(Creditos.GetComponentInChildren<UISprite>(), curDelay, 0.0f, 1.0f, animDuration);
				FadeInWidget (lbCreditos, curDelay, 0.0f, 1.0f, animDuration);
				curDelay += interDelay;
			}
        }
        else
        {
			if(forceHide) {
	            NGUITools.SetActive(Creditos, false);
			} else {
				lbCreditos.text = "-";
			}
        }



        if (fama > 0)
        {
            lbFama.text = "+" + fama.ToString("N0");
            NGUITools.SetActive(Fama, true);
			if(animDelay > 0.0f) {
				FadeInWidget (Fama.GetComponentInChildren<UISprite>(), curDelay, 0.0f, 1.0f, animDuration);
				FadeInWidget (lbFama, curDelay, 0.0f, 1.0f, animDuration);
				curDelay += interDelay;
			}
        }
        else
        {
			if(forceHide) {
            	NGUITools.SetActive(Fama, false);
			} else {
				lbFama.text = "-";
			}
        }



		if (Tickets != null)
		{
			if (tickets > 0)
			{
				lbTickets.text = "+" + tickets.ToString("N0");
				NGUITools.SetActive(Tickets, true);
				if(animDelay > 0.0f) {
					FadeInWidget (Tickets.GetComponentInChildren<UISprite>(), curDelay, 0.0f, 1.0f, animDuration);
					FadeInWidget (lbTickets, curDelay, 0.0f, 1.0f, animDuration);
					curDelay += interDelay;
				}
			} else {
				if(forceHide) {
					NGUITools.SetActive(Tickets, false);
				} else {
					lbTickets.text = "-";
				}
			}
		}

		if (Energia != null)
		{
			if (energia > 0)
			{
				lbEnergia.text = "+" + energia.ToString("N0");
				NGUITools.SetActive(Energia, true);
				if(animDelay > 0.0f) {
					FadeInWidget (Energia.GetComponentInChildren<UISprite>(), curDelay, 0.0f, 1.0f, animDuration);
					FadeInWidget (lbEnergia, curDelay, 0.0f, 1.0f, animDuration);
					curDelay += interDelay;
				}
			} else {
				if(forceHide) {
					NGUITools.SetActive(Energia, false);
				} else {
					lbEnergia.text = "-";
				}
			}
		}


		if (Escudos != null)
		{
			if (escudos > 0)
			{
				lbEscudos.text = "+" + escudos.ToString("N0");
				NGUITools.SetActive(Escudos, true);
				if(animDelay > 0.0f) {
					// Only the label fades for this entry, not a sprite.
					FadeInWidget (lbEscudos, curDelay, 0.0f, 1.0f, animDuration);
					curDelay += interDelay;
				}
			} else {
				if(forceHide) {
					NGUITools.SetActive(Escudos, false);
				} else {
					lbEscudos.text = "-";
				}
			}
		}



        if (forceHide && PuntosHabilidad != null)
        {
            NGUITools.SetActive(PuntosHabilidad, false);
        }

        int i = 0;

        if (materiales != null)
        {

            foreach (var material in materiales)
            {
                // Extra entries are skipped without moving i, so i never goes past the slot count.
                if (i >= wgItems.Length)
                {
                    continue;
                }

                WidgetsElementosBasico wgCasilla = wgItems[i];

                NGUITools.SetActive(wgCasilla.goElemento, true);
                wgCasilla.lbTexto.text = "+" + material.cantidad.ToString("N0");
				if(wgCasilla.lbNombre != null) {
					wgCasilla.lbNombre.text = material.nombre;
				}
                // Materials keep their own quantity and the plain item background.
                wgCasilla.spIconoR.LoadTexture(Config.CDN, material.imagen);
				if(wgCasilla.spFondo != null) {
					wgCasilla.spFondo.spriteName = "bg-item";
				}

				if(animDelay > 0.0f) {
					FadeInWidget (wgCasilla.lbTexto, curDelay, 0.0f, 1.0f, animDuration);
					if(wgCasilla.lbNombre != null) {
						FadeInWidget (wgCasilla.lbNombre, curDelay, 0.0f, 1.0f, animDuration);
					}
					if(wgCasilla.spIconoR.Texture != null) {
						FadeInWidget (wgCasilla.spIconoR.Texture, curDelay, 0.0f, 1.0f, animDuration);
					}
					curDelay += interDelay;
				}
				
				i++;
            }
        }

        if (objetos != null)
        {
            foreach (var objeto in objetos)
            {
                if (i >= wgItems.Length)
                {
                    continue;
                }

                WidgetsElementosBasico wgCasilla = wgItems[i];

                NGUITools.SetActive(wgCasilla.goElemento, true);
                // Objects always count one each and use the object background.
                wgCasilla.lbTexto.text = "+1";
				if(wgCasilla.lbNombre != null) {
                	wgCasilla.lbNombre.text = objeto.nombre;
				}
				wgCasilla.spIconoR.LoadTexture (Config.CDN, objeto.imagen);
				wgCasilla.spFondo.spriteName = "bg-item-objeto";

				if(animDelay > 0.0f) {
					FadeInWidget (wgCasilla.lbTexto, curDelay, 0.0f, 1.0f, animDuration);
					if(wgCasilla.lbNombre != null) {
						FadeInWidget (wgCasilla.lbNombre, curDelay, 0.0f, 1.0f, animDuration);
					}
					if(wgCasilla.spIconoR.Texture != null) {
						FadeInWidget (wgCasilla.spIconoR.Texture, curDelay, 0.0f, 1.0f, animDuration);
					}
					curDelay += interDelay;
				}

				i++;
            }
        }

        // Clears the slots left after materials and objects, so no leftovers remain from an
        // earlier call.
        for(; i < wgItems.Length; i++) {
            if (forceHide)
            {
                NGUITools.SetActive(wgItems[i].goElemento, false);
            } else {
                wgItems[i].lbTexto.text = "-";
            }
        }

		repositionNow = true;
		// The delay after the last entry that was shown. For example, animDelay 0.5 and interDelay
		// 0.2 with credits and fame shown give fades at 0.5 and 0.7 and a return of 0.9.
		return curDelay;
	}



    void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            StartCoroutine(Reposition());
        }
    }


    IEnumerator Reposition()
    {
        yield return new WaitForEndOfFrame();

        if (tbRecompensas != null)
        {
            tbRecompensas.Reposition();
        }
        if (grRecompensas != null)
        {
            grRecompensas.Reposition();
        }
    }

	public void Configurar(RecompensaTrabajo recompensa, bool forceHide = true, float animDelay = 0.0f, float interDelay = 0.0f)
	{

        if (recompensa == null)
        {
            // A missing reward still resets every entry, to hidden or "-", without any fades.
            Configurar(0, 0, 0, 0, 0, null, null, forceHide, 0.0f, 0.0f);
            return;
        }

		List<MaterialInventario> materiales = null;

		if (recompensa.items != null)
		{
			materiales = new List<MaterialInventario>();

			foreach(var item in recompensa.items)
			{
				// Only the image, id and quantity are copied, so the name label gets the default
				// name.
				materiales.Add(new MaterialInventario() {
					imagen = item.imagen,
					iditem = item.id,
					cantidad = item.cantidad
				});
			}
		}

		// Shields and objects are always zero or null here; the returned delay is used for the
		// skill points that follow.
		float newAnimDelay = Configurar(0, recompensa.creditos, recompensa.fama, recompensa.tickets, recompensa.energia, null, materiales, forceHide, animDelay, interDelay);

        if (recompensa.phabilidad > 0)
        {
			lbPuntosHabilidad.text = "+" + recompensa.phabilidad.ToString("N0");
            NGUITools.SetActive(PuntosHabilidad, true);
			if(animDelay > 0.0f) {
				// Skill points fade in after every other entry, at the delay returned above.
				FadeInWidget (lbPuntosHabilidad, newAnimDelay, 0.0f, 1.0f, animDuration);
			}
        }
        else
        {
			if(forceHide && PuntosHabilidad != null) {
            	NGUITools.SetActive(PuntosHabilidad, false);
			} else {
				lbPuntosHabilidad.text = "-";
			}
        }
	}
}
