/*
 * Runs the locker screen, where the player browses store items by category, equips bought items,
 * buys them one at a time or in a batch, and may be asked to watch a rewarded video before
 * leaving. BeginState restores the persisted checked-item map, requests any missing player data
 * and sets a loading flag. Update then waits for pending requests to finish and pushes equipment
 * and catalog data into ViewController, and callbacks ask for later refreshes through a shared
 * flag. Closing goes through OnCerrar, CerrarConVideo and the video callbacks, which call back
 * into OnCerrar until _videoshown is true and nothing selected is left unbought.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUILocker : GUIEstadoBase
{
    public LockerViewController ViewController;

    List<Item> _itemList = null;
    /// <summary>
    /// Set by BeginState so that Update waits until DatosJugador has no pending requests before the
    /// first refresh.
    /// </summary>
    bool _loadingItems = false;
    /// <summary>
    /// Set by callbacks. Update clears it and refreshes on the next frame, so several requests in
    /// one frame lead to one refresh.
    /// </summary>
    bool _refreshRequested = false;
    /// <summary>
    /// Checked-item map, loaded from prefs in BeginState and handed to ViewController on each
    /// refresh. EndState saves it and sets it to null.
    /// </summary>
    Dictionary<string, bool> _checkedItemsDict = null;
    const string _checkedItemsKey = "BeALegendFootball.CheckedItems";

    /// <summary>
    /// Category the locker shows. ChangeFilter changes it, only once that category's catalog is
    /// available.
    /// </summary>
    EInventarioSlot _currentFilter = EInventarioSlot.Camiseta;

    /// <summary>
    /// Passed as the key to the video reward request.
    /// </summary>
    string item_key = "abandon_in_app_purchase";
    bool _IronSourceConfigured = false;

    // control video
    long _videoTimestamp = 0;
    /// <summary>
    /// Once true, OnCerrar may offer the purchase prompt and CerrarConVideo closes without asking
    /// for a video. It is set after any ad result, after declining the video, and for players with
    /// no-ads when that config option is on.
    /// </summary>
    bool _videoshown = false;

    /// <summary>
    /// Every result marks the video as shown, so the next OnCerrar won't ask again. Failed and
    /// Skipped close at once. Finished requests the reward, and OnSetRecompensa closes after the
    /// server replies.
    /// </summary>
    void OnFinalizarVideoAd(UnityEngine.Advertisements.ShowResult result)
    {
        _videoshown = true;
        // Whole seconds since the Unix epoch in UTC, which is also sent with the reward request.
        TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
        long secondsSinceEpoch = (long)t.TotalSeconds;
        _videoTimestamp = secondsSinceEpoch;

        switch (result) {
            case UnityEngine.Advertisements.ShowResult.Failed:

                GA.API.Design.NewEvent("Video:Fallido:Escudos");
                PRINOTRADebug.LogWarning("OnFinalizarVideoAd: Ad failed !");
                OnCerrar();
                break;

            case UnityEngine.Advertisements.ShowResult.Finished:
                GA.API.Design.NewEvent("Video:Mostrado:Escudos");
                GA.API.Design.NewEvent("Video:Terminado:Escudos");
                StartCoroutine(UtilidadesRedCupones.SetRecompensaVideo(item_key, secondsSinceEpoch, OnSetRecompensa));
                break;

            case UnityEngine.Advertisements.ShowResult.Skipped:
                GA.API.Design.NewEvent("Video:Mostrado:Escudos");
                GA.API.Design.NewEvent("Video:Saltado:Escudos");
                OnCerrar();
               
                break;
        }
    }

    /// <summary>
    /// On success it fetches a new video, queues the reward message when the localized text exists,
    /// and calls OnCerrar in both cases. It logs analytics only for reward amounts above zero. On
    /// failure it queues the server error and still closes.
    /// </summary>
    void OnSetRecompensa(ErrorRedBase error, RecompensaMision recompensa)
    {
        if (error.isOK)
        {
            // actualizamos el video (y cargamos uno nuevo)
            ChartBoostWrapper.FetchVideo("None");

            GA.API.Design.NewEvent("Video:RecompensaOK:Escudos");

            var mensaje = Config.Localizacion.GetMensaje("regalo_video_exito");
            if (mensaje != null)
            {
                ColaMensajes.EncolarMensajeObtencionesRecompensasGenerico(recompensa, mensaje.titulo, mensaje.mensaje, OnAceptarForm, mensaje.imagen, false);
                OnCerrar();
            }
            else
            {
                OnCerrar();
            }

            if (recompensa != null)
            {
                if (recompensa.escudos > 0)
                {
                    GA.API.Design.NewEvent("EscudosGanados:VideoRecompensa", recompensa.escudos);
                }

                if (recompensa.creditos > 0)
                {
                    GA.API.Design.NewEvent("DineroGanado:VideoRecompensa", recompensa.creditos);
                }
                
                if (recompensa.tickets > 0)
                {
                    GA.API.Design.NewEvent("TicketsGanados:VideoRecompensa", recompensa.tickets);
                }
            }
            else
            {
                PRINOTRADebug.LogWarning("OnSetRecompensa: Recompensa == null !");
            }

            // DontRequireReceiver keeps the broadcast from logging an error when no component
            // handles the message.
            StateManager.Instance.gameObject.BroadcastMessage("DesactivarTelevision", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
           GA.API.Design.NewEvent("Video:RecompensaFalla:Escudos");
           ColaMensajes.EncolarMensajeBasicoServer(error);
            OnCerrar();
        }
    }

    private void OnAceptarForm(bool acc)
    {
        // nada por el momento
    }


    /// <summary>
    /// The IronSource callbacks map onto the Unity Ads results: a granted reward counts as Finished
    /// and a closed video as Skipped.
    /// </summary>
    private void IronSourceVideoRewardedCallback(IronSourcePlacement placement)
    {
        OnFinalizarVideoAd(UnityEngine.Advertisements.ShowResult.Finished);
    }

    private void IronSourceVideoClosedCallback()
    {
        OnFinalizarVideoAd(UnityEngine.Advertisements.ShowResult.Skipped);
    }


    /// <summary>
    /// If the video was already handled and selected items are still unbought, it asks whether to
    /// buy them. Otherwise it hands over to CerrarConVideo. After a batch purchase BuyItemBatch
    /// calls back here and the list is read again.
    /// </summary>
    void OnCerrar()
    {
        var notBoughtItems = ViewController.GetSelectedAndNotBoughtItems();

        if (notBoughtItems.Count > 0 && _videoshown)
        {
            var totalCash = 0;
            var totalShields = 0;

            // Splits the total by currency. Any price type other than Shields counts as cash.
            foreach(var item in notBoughtItems)
            {
                if (item.tiendaprecio == Item.PriceType.Shields)
                {
                    totalShields += item.precio;
                }
                else
                {
                    totalCash += item.precio;
                }
            }

            // The message key gets a suffix for each currency in use. Cash only gives
            // "tienda_confirmacioncompra_cash", and both give
            // "tienda_confirmacioncompra_cash_shields".
            string mensajeCompra = "tienda_confirmacioncompra";
            if (totalCash > 0)
                mensajeCompra += "_cash";
            if (totalShields > 0)
                mensajeCompra += "_shields";

            var mensaje = Config.Localizacion.GetMensaje(mensajeCompra);
            // Cash is {0} and shields {1} in the text. Any exception while formatting is
            // swallowed, so the confirmation still opens with the text as it stands.
            try {
                if (mensaje.mensaje == null)
                    mensaje.mensaje = string.Empty;

                mensaje.mensaje = string.Format(mensaje.mensaje, totalCash.ToString("D0"), totalShields.ToString("D0"));
            } catch { }
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(mensaje, (bool ok) =>
            {
                // Declining the purchase goes on toward the video step or leaving the screen.
                if (!ok){
                    CerrarConVideo();
                    return;
                }

                // Shields are checked before cash, so when both run short only the shield purchase
                // prompt is shown.
                if (totalShields > DatosJugador.Jugador.recursos.escudos)
                {
                    ColaMensajes.EncolarMensajeCompraEscudos();
                } else if (totalCash > DatosJugador.Jugador.recursos.creditos)
                {
                    ColaMensajes.EncolarMensajeCompraCreditos();
                }
                else
                {
                    BuyItemBatch(notBoughtItems);
                }
            });
        } else
        {
            CerrarConVideo();
        }
    }

    /// <summary>
    /// Asks the player to watch a video unless it was already handled. Both answers lead back to
    /// OnCerrar, through the ad callback or directly. Once _videoshown is true, it leaves to
    /// GUITienda.
    /// </summary>
    void CerrarConVideo()
    {
        // si tiene compra de sin publicidad se salta el video
        if (Config.ConfigActual.config.publicidadpagadores && DatosJugador.Jugador.sinpublicidad)
        {
            _videoshown = true;
        }

        if (!_videoshown)
        {
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("mensaje_ver_video"), (bool acept) => {
                if (acept)
                {
                    TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
                    long secondsSinceEpoch = (long)t.TotalSeconds;
                    _videoTimestamp = secondsSinceEpoch;

                    var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = OnFinalizarVideoAd };
                    PRINOTRAUnityAds.instance.ShowVideoRewardedAd(options);
                }
                else
                {
                    _videoshown = true;
                    OnCerrar();
                }
            });
        }
        else
        {
            this.CloseAndGotoState("GUITienda");
        }
    }

    /// <summary>
    /// Order matters here. New-item markers are read and then cleared before any data is requested,
    /// and _loadingItems is set last so Update does its refresh after these requests finish.
    /// </summary>
    public override void BeginState()
    {
        base.BeginState();

        RestoreCheckedItemsDict();
        CheckForNewItemsByCategory();

        pnFullScreen.MostrarFondo("fondotiendazoom");

        if (DatosJugador.Jugador.tienda == null)
        {
            DatosJugador.ActualizarDatosTiendaObjetos();
        }
        if (DatosJugador.Jugador.equipamiento == null)
        {
            DatosJugador.ActualizarEquipamiento();
        }
        if (DatosJugador.Jugador.equipo == null)
        {
            DatosJugador.ActualizarEquipo();
        }

        _loadingItems = true;
    }

    public override void EndState()
    {
        // Saves before base.EndState. SaveCheckedItemsDict nulls the map afterwards, so a second
        // save call does nothing.
        SaveCheckedItemsDict();
        base.EndState();
    }

    void RestoreCheckedItemsDict()
    {
        _checkedItemsDict = PRINOTRAExtensions.GetObjectPrefs<Dictionary<string, bool>>(_checkedItemsKey);
        // With no stored value, it starts from an empty map so ViewController always receives a
        // dictionary.
        if (_checkedItemsDict == null)
        {
            _checkedItemsDict = new Dictionary<string, bool>();
        }
    }

    void SaveCheckedItemsDict()
    {
        if (_checkedItemsDict != null)
        {
            PRINOTRAExtensions.SetObjectPrefs(_checkedItemsKey, _checkedItemsDict);
            PlayerPrefs.Save();

            _checkedItemsDict = null;
        }
    }

    void CheckForNewItemsByCategory()
    {
        var recursos = DatosJugador.Jugador.recursos;
        // Marks each category of the enum that has new items, then clears the new flags so they
        // show only on this visit.
        foreach (EInventarioSlot category in Enum.GetValues(typeof(EInventarioSlot)))
        {
            ViewController.EnableNewForCategory(category, recursos.CheckNewItemsInCategory(category));
        }

        recursos.ClearNewItems();
    }

    public override void Update()
    {
        base.Update();

        // The initial load wins over a pending refresh and clears it, so both cases lead to one
        // refresh call.
        if (_loadingItems && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            _loadingItems = false;
            _refreshRequested = false;
            RefreshLockerItems();
        }
        else if (_refreshRequested)
        {
            _refreshRequested = false;
            RefreshLockerItems();
        }
    }

 
    public void EquipItem(Item it)
    {
        // Only items in state Bought can be equipped. Null or other states are ignored.
        if (it != null && it.state == Item.State.Bought)
        {
            DatosJugador.EquiparObjeto(it, (b) =>
            {
               DatosJugador.Jugador.equipamiento.ActualizarEquipados(DatosJugador.Jugador.equipo);
               ViewController.UpdateSelectedItem(it);
               _refreshRequested = true;
            });
        }
    }

    /// <summary>
    /// Fetches one page of the store catalog for a category and reports through the callback.
    /// </summary>
    public void GetStoreItems(EInventarioSlot category, int pageNumber, DatosJugador.JugadorCallback callback)
    {
        DatosJugador.ActualizarDatosTiendaObjetos(category, pageNumber, callback);
    }


    /// <summary>
    /// Funds are checked before any dialog. If they run short, it shows the matching currency
    /// purchase prompt and stops.
    /// </summary>
    public void BuyItem(Item it)
    {
        if (it != null)
        {
            bool isShieldAsset = it.tiendaprecio == Item.PriceType.Shields;
            int currencyValue = isShieldAsset ? DatosJugador.Jugador.recursos.escudos : DatosJugador.Jugador.recursos.creditos;

            if (currencyValue < it.precio)
            {
                if (isShieldAsset)
                {
                    ColaMensajes.EncolarMensajeCompraEscudos();
                } else
                {
                    ColaMensajes.EncolarMensajeCompraCreditos();
                }
                return;
            }
           
            // The title and message are both formatted with the item name as {0}. A formatting
            // error is only logged, and the dialog still opens.
            var tempMensaje = Config.Localizacion.GetMensaje("tienda_confirmacioncompra");
            try
            {
                if (tempMensaje.titulo == null)
                    tempMensaje.titulo = string.Empty;
                if (tempMensaje.mensaje == null)
                    tempMensaje.mensaje = string.Empty;

                tempMensaje.titulo = string.Format(tempMensaje.titulo, it.nombre);
                tempMensaje.mensaje = string.Format(tempMensaje.mensaje, it.nombre);
            }
            catch (Exception e)
            {
                PRINOTRADebug.LogWarning("GUITiendaObjectos:ComprarItem " + e.Message);
            }

            tempMensaje.imagen = it.imagen;

            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(tempMensaje, (ok) =>
            {
                if (ok)
                {
                    DatosJugador.ComprarObjetoTienda(it, (requestOk) =>
                    {
                        if (requestOk)
                        {
                            // Runs only when the server confirms the purchase. The local catalog
                            // is then changed without reloading it.
                            ChangeItemBought(it);
                            _refreshRequested = true;
                        }
                    });
                }
            });             
        }
    }

    /// <summary>
    /// A loading overlay covers the request. On success the equipment is saved and messages are
    /// queued, and either way it returns to OnCerrar to settle the rest.
    /// </summary>
    void BuyItemBatch(List<Item> items)
    {
        pnFullScreen.ShowLoading(true);
        DatosJugador.ComprarObjetosEnBatch(items, (ok) =>
        {
            pnFullScreen.ShowLoading(false);
            if (ok)
            {
                ViewController.EquipPlayerAndSave(DatosJugador.Jugador.equipo);
                ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("compra_batch_exito"));
                ColaMensajes.EncolarMensajeHabilidades();
            }
            OnCerrar();
        });
    }

    /// <summary>
    /// Removes the bought item from its category's cached catalog and closes the gap in the integer
    /// keys.
    /// </summary>
    void ChangeItemBought(Item it)
    {
        var catalog = DatosJugador.GetStoreCatalogForCategory(it.GetCategoria());
        int currentIdInStore = -1;
        // If several entries share the item id, the last one found wins. If none matches, the
        // index stays -1 and the catalog is not changed.
        foreach(var kvp in catalog)
        {
            if (kvp.Value.idobjeto == it.idobjeto)
            {
                currentIdInStore = kvp.Key;
            }
        }

        if (currentIdInStore >= 0)
        {
            catalog.Remove(currentIdInStore);

            List<int> keysToChange = new List<int>();
            foreach(var idKey in catalog.Keys)
            {
                if (idKey > currentIdInStore)
                {
                    keysToChange.Add(idKey);
                }
            }

            // Each key above the removed one is stored again one lower. For keys 0 to 4 with the
            // item at 2, visited in ascending order, key 3 moves to 2 and then key 4 moves to 3.
            foreach(var keyToChange in keysToChange)
            {
                if (catalog.ContainsKey(keyToChange))
                {
                    catalog[keyToChange - 1] = catalog[keyToChange];
                    catalog.Remove(keyToChange);
                }
            }
        }

        // se actualiza el item seleccionado en el slot correspondiente
        ViewController.UpdateSelectedItem(DatosJugador.Jugador.equipo.GetItemSlot(it.GetCategoria()));

        ColaMensajes.EncolarMensajeHabilidades();
    }


    /// <summary>
    /// Comparing y to x sorts by vo in descending order.
    /// </summary>
    int CompareEquippedItems(Item x, Item y)
    {
        return y.vo.CompareTo(x.vo);
    }

    /// <summary>
    /// Orders limited-edition items first, then equipped, then bought, with locked items last. Ties
    /// are ordered by vo ascending. true.CompareTo(false) is 1, so a limited x against a plain y
    /// returns -1.
    /// </summary>
    int CompareItems(Item x, Item y)
    {
        if (y.IsEdicionLimitada() != x.IsEdicionLimitada())
        {
            return y.IsEdicionLimitada().CompareTo(x.IsEdicionLimitada());
        }
        if (x.state == Item.State.Equipped && y.state != Item.State.Equipped)
        {
            return -1;
        }
        if (y.state == Item.State.Equipped && x.state != Item.State.Equipped)
        {
            return 1;
        }

        if (x.state == Item.State.Bought && y.state != Item.State.Bought)
        {
            return -1;
        }
        if (y.state == Item.State.Bought && x.state != Item.State.Bought)
        {
            return 1;
        }

        if (x.state == Item.State.Locked && y.state != Item.State.Locked)
        {
            return 1;
        }
        if (y.state == Item.State.Locked && x.state != Item.State.Locked)
        {
            return -1;
        }

        return x.vo.CompareTo(y.vo);
    }

    /// <summary>
    /// Recomputes which items are equipped before reading them. It then fills ViewController with
    /// equipped items of the current category and the cached store page, and redraws.
    /// </summary>
    void RefreshLockerItems()
    {
        DatosJugador.Jugador.equipo.PostProcess();
        DatosJugador.Jugador.equipamiento.ActualizarEquipados(DatosJugador.Jugador.equipo);

        List<Item> equippedItems = new List<Item>(DatosJugador.Jugador.equipamiento.objetos.Count);
        Dictionary<int, Item> StoreDataSource = DatosJugador.GetStoreCatalogForCategory(_currentFilter);

        equippedItems.AddRange(DatosJugador.Jugador.equipamiento.objetos.FindAll(x => x.GetCategoria() == _currentFilter));

        // Every id is added with the value 0.
        var equippedItemsCount = new Dictionary<int, int>();
        foreach (var item in equippedItems)
        {
            if (!equippedItemsCount.ContainsKey(item.idobjeto))
            {
                equippedItemsCount.Add(item.idobjeto, 0);
            }
        }

        equippedItems.Sort(CompareEquippedItems);

        ViewController.CheckedItems = _checkedItemsDict;
        ViewController.EquipmentDataSource = equippedItems;
        ViewController.StoreDataSource = StoreDataSource;
        ViewController.StoreTotalItems = DatosJugador.Jugador.tienda.GetTotalItemsForCategory(_currentFilter);
        ViewController.Refresh(_currentFilter);
    }


    /// <summary>
    /// A category with no cached catalog is fetched behind a loading overlay. The filter changes
    /// only in the callback, which switches whether or not the request succeeded.
    /// </summary>
    void ChangeFilter(EInventarioSlot filter)
    {
        var selectedCatalog = DatosJugador.GetStoreCatalogForCategory(filter);

        if (selectedCatalog == null || selectedCatalog.Count == 0)
        {
            pnFullScreen.ShowLoading(true);
            GetStoreItems(filter, ViewController.GetPageNumberForCategory(filter), (ok) =>
            {
                pnFullScreen.ShowLoading(false);
                _currentFilter = filter;
                _refreshRequested = true;
            });
        } else
        {
            _currentFilter = filter;
            _refreshRequested = true;
        }
    }

    void OnActivateShirts()
    {
        ChangeFilter(EInventarioSlot.Camiseta);
    }

    void OnActivatePants()
    {
        ChangeFilter(EInventarioSlot.Pantalon);
    }

    void OnActivateSocks()
    {
        ChangeFilter(EInventarioSlot.Medias);
    }

    void OnActivateBalls()
    {
        ChangeFilter(EInventarioSlot.Balon);
    }

    void OnActivateBoots()
    {
        ChangeFilter(EInventarioSlot.Botas);
    }
}
