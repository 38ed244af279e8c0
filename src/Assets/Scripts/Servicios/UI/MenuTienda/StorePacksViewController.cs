/*
 * Lists the store's packs in a grid and shows them on a player model. Selecting a pack previews
 * its items over the current equipment, and selecting it again starts a purchase. Buying checks
 * the first price against the player's shields, asks for confirmation and calls GUIPacksStore.
 * After a successful purchase it equips and saves the pack items and plays a pack-obtained effect,
 * whose texture and animation callbacks come back here by name. Grid rebuilds are deferred through
 * a flag read in Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StorePacksViewController : MonoBehaviour
{
    public GUIPacksStore Controller;

    public GameObject PackItemPrefab;
    public UIGrid PackItemGrid;
    public UIDraggablePanel DraggablePanel;
    public GameObject CharacterSpinner;
    public GameObject CharacterContainer;
    
    public GameObject Player;
    public GameObject Flecha360;
    
    // current requests
    private bool _refreshRequested;
    private Character _playerCharacter;
    private ControlesJugador _playerControls;
    /// <summary>
    /// Last pack selected; selecting the same pack a second time is treated as a purchase.
    /// </summary>
    private PackTienda _selectedPack;
    /// <summary>
    /// Equipment the previews start from, read from the player data when the view opens.
    /// </summary>
    private Equipo _playerEquipment;

    // nuevo sistema de avisos de packs obtenidos
    public GameObject PanelPackBought;
    public GameObject PrefabPackBought;
    [HideInInspector]
    public EfectoPackObtenido CurrentPackBought;

    /// <summary>
    /// Shows the player's ball on the model, shows the model without the spinner, then asks for a
    /// grid rebuild.
    /// </summary>
    private void OnEnable()
    {
        Flecha360.SetActive(true);

        _playerCharacter = Player.GetComponentInChildren<Character>();
        _playerControls = Player.GetComponentInChildren<ControlesJugador>();
        // obtener el equipo
        _playerEquipment = DatosJugador.Jugador.equipo;
        // modificar el balon
        if (_playerEquipment != null && _playerCharacter != null)
        {
            _playerCharacter.ShowItem(_playerEquipment.balon);
        }

        CharacterSpinner.SetActive(false);
        CharacterContainer.SetActive(true);

        Refresh();
    }

    /// <summary>
    /// Grid children are destroyed when the view closes, so each opening builds the list anew.
    /// </summary>
    private void OnDisable()
    {
        if (Flecha360 != null)
        {
            Flecha360.SetActive(false);
        }

        // Destroy children
        if (PackItemGrid != null)
        {
            foreach(Transform child in PackItemGrid.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void Refresh()
    {
        _refreshRequested = true;
    }

    private void Update()
    {
        if (_refreshRequested)
        {
            _refreshRequested = false;
            RefreshItems();
        }
    }

    /// <summary>
    /// Items are named Pack_001, Pack_002 and so on in list order, and each view is given this
    /// object and the draggable panel. The grid is then flagged to lay out its children again.
    /// </summary>
    private void RefreshItems()
    {
        // Delete current items first
        foreach (Transform child in PackItemGrid.transform)
        {
            Destroy(child.gameObject);
        }

        int count = 0;
        foreach (var pack in DatosJugador.Jugador.tienda.packs)
        {
            var packObject = NGUITools.AddChild(PackItemGrid.gameObject, PackItemPrefab);
            packObject.name = "Pack_" + (++count).ToString("D3");

            var packView = packObject.GetComponent<StorePackView>();
            if (packView != null)
            {
                packView.Configure(pack, this.gameObject, DraggablePanel);
            }
        }

        // Position the grid and cell items
        PackItemGrid.repositionNow = true;
    }

    /// <summary>
    /// Only GetCoste(0) is compared with the shields: with a price of 500 and 300 shields, the
    /// shield purchase offer is queued instead of the confirmation.
    /// </summary>
    void OnBuyPack(PackTienda pack)
    {
        if (pack != null)
        {
            _selectedPack = pack;

            int currentPrice =_selectedPack.GetCoste(0);
            if (currentPrice <= DatosJugador.Jugador.recursos.escudos)
            {
                ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmacion_comprapack"), OnBuyPackConfirm);
            }
            else
            {
                // Ofrecemos al usuario comprar escudos
                ColaMensajes.EncolarMensajeCompraEscudos();
            }
        }
    }

    /// <summary>
    /// The pack is equipped only when the purchase callback reports success.
    /// </summary>
    void OnBuyPackConfirm(bool confirm)
    {
        if (confirm)
        {
            Controller.BuyPack(
                _selectedPack,
                (ok) =>
                {
                    if (ok)
                    {
                        PlayerEquipPack();
                    }
                }
                );
        }
    }

    /// <summary>
    /// Sets the static packComprado flag, which this class never clears, then starts the equip
    /// routine.
    /// </summary>
    void PlayerEquipPack()
    {
        packComprado = true;
        StartCoroutine(PlayerEquipPackRoutine());
    }
    /// <summary>
    /// Waits for textures both before and after showing the pack items, since each ShowItem can
    /// start new loads. It then rereads the equipment from the player data and saves the model's
    /// configuration before opening the reward screen.
    /// </summary>
    IEnumerator PlayerEquipPackRoutine()
    {
        // Esperamos que se carguen las texturas del jugador
        while (!_playerCharacter.IsReadyAndTexturesLoaded)
        {
            yield return null;
        }

        // equipar todos los objetos del sobre
        foreach (Item objeto in _selectedPack.objetos)
        {
            _playerCharacter.ShowItem(objeto);
        }

        while (!_playerCharacter.IsReadyAndTexturesLoaded)
        {
            yield return null;
        }

        // actualizar el equipo que queda en memoria
        _playerEquipment = DatosJugador.Jugador.equipo;
        // guardar configuracion
        _playerCharacter.SaveConfig();

        // Prepare the pack image
        ShowPackBoughtScreen();
    }

    /// <summary>
    /// Replaces any previous effect with a new one fed the item images. PackTexturesLoaded then
    /// starts its intro, and PackAnimationFinished switches it to the loop.
    /// </summary>
    void ShowPackBoughtScreen()
    {
        PanelPackBought.gameObject.SetActive(true);

        // lista de texturas
        List<ImagenCacheable> icc = new List<ImagenCacheable>();
        // obtener las texturas
        foreach (Item objeto in _selectedPack.objetos)
        {
            icc.Add(objeto.imagen);
        }

        // quitar el pack anterior, por si hay uno
        if (CurrentPackBought != null)
        {
            Destroy(CurrentPackBought.gameObject);
        }
        // instanciar uno nuevo
        GameObject go = NGUITools.AddChild(PanelPackBought.gameObject, PrefabPackBought);
        CurrentPackBought = go.GetComponent<EfectoPackObtenido>();
        CurrentPackBought.receptorEventosFinAnimacion = this.gameObject;
        CurrentPackBought.receptorEventosTextura = this.gameObject;
        CurrentPackBought.llamarAlTerminarAnimacion = "PackAnimationFinished";
        CurrentPackBought.llamarAlTerminarTextura = "PackTexturesLoaded";
        CurrentPackBought.LoadTextures(Config.CDN, icc.ToArray());
    }

    void PackTexturesLoaded()
    {
        CurrentPackBought.PlayEntrada();
    }
    void PackAnimationFinished()
    {
        CurrentPackBought.PlayBucle();
    }
    /// <summary>
    /// Hides the reward panel and queues the skills message.
    /// </summary>
    void OnPackResultClose()
    {
        PanelPackBought.gameObject.SetActive(false);
        ColaMensajes.EncolarMensajeHabilidades();
    }

    /// <summary>
    /// Clicking the selected pack again counts as buying it; with nothing selected yet, a null pack
    /// matches and OnBuyPack ignores it.
    /// </summary>
    void OnPackSelected(PackTienda pack)
    {
        if (_selectedPack == pack)
        {
            // the same pack is being clicked, act as if we want to buy
            OnBuyPack(pack);
            return;
        }

        if (pack != null)
        {
            _selectedPack = pack;
            StartCoroutine(TryPack());
        }
    }
    
    /// <summary>
    /// Shows the spinner, looks up the character if needed, and resets the model to the stored
    /// equipment and ball. It then overlays the pack items, waiting for textures after each step
    /// before showing the model again.
    /// </summary>
    IEnumerator TryPack()
    {
        // buscar el jugador
        CharacterSpinner.SetActive(true);
        CharacterContainer.SetActive(false);

        if (_playerCharacter == null)
        {
            _playerCharacter = Player.GetComponentInChildren<Character>();
            _playerControls = Player.GetComponentInChildren<ControlesJugador>();
        }

        // reobtener el equipo, por si acaso
        if (_playerEquipment == null)
        {
            _playerEquipment = DatosJugador.Jugador.equipo;
        }

        while (!_playerCharacter.IsReadyAndTexturesLoaded)
        {
            yield return new WaitForEndOfFrame();
        }

        _playerCharacter.ShowFromEquipo(_playerEquipment);

        // volver a mostrar el balon que llevaria el jugador
        if (_playerEquipment != null && _playerCharacter != null)
        {
            _playerCharacter.ShowItem(_playerEquipment.balon);
        }

        while (!_playerCharacter.IsReadyAndTexturesLoaded)
        {
            yield return new WaitForEndOfFrame();
        }

        // Mostrar equipacion del sobre
        if (_selectedPack != null)
        {
            foreach (Item objeto in _selectedPack.objetos)
            {
                _playerCharacter.ShowItem(objeto);
            }
        }

        while (!_playerCharacter.IsReadyAndTexturesLoaded)
        {
            yield return new WaitForEndOfFrame();
        }

        CharacterSpinner.SetActive(false);
        CharacterContainer.SetActive(true);
    }

    /// <summary>
    /// Puts the model back to the stored equipment, removing any pack previews.
    /// </summary>
    public void RestorePlayerEquipment()
    {
        if (_playerCharacter != null && _playerEquipment != null)
        {
            _playerCharacter.ShowFromEquipo(_playerEquipment);
        }
    }

	/// <summary>
	/// Static, so its value is shared by every instance and lasts after this view is destroyed.
	/// </summary>
	public static bool packComprado = false;
}
