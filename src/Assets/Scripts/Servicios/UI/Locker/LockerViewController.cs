/*
 * Drives a locker screen where the player browses clothing and balls for one inventory slot at a
 * time, tries them on a 3D character, and equips or buys them. It serves as the data source for a
 * paged UIInfinitePageController. Owned equipment items come first, followed by store items cached
 * by offset. Missing store pages are fetched through GUILocker before the controller is told to
 * move. Try-ons change only a cloned Equipo, so the real player equipment stays as it was until an
 * item is equipped or the view is disabled. Refresh and equip requests set a flag, and Update
 * turns that flag into a page reload on the next frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LockerViewController : UIInfiniteDataSource
{
    [System.Serializable]
    public class NavigationView
    {
        public GameObject BtnNext;
        public GameObject BtnPrev;
        public GameObject BtnFirst;
        public GameObject BtnLast;

        public UILabel PageLabel;
    }
    public GUILocker Controller;
    public GameObject Spinner;
    public GameObject Player;
    public GameObject Flecha360;
    public Camera PopupCamera;
    public GameObject PlayerTexture;
    public UIInfinitePageController PageController;

    public UILabel TitleLabel;

    // Checkboxes
    public List<UISprite> NewCheckboxSprites;
    /// <summary>
    /// Maps each slot to its position in NewCheckboxSprites; EnableNewForCategory ignores slots
    /// missing from this map.
    /// </summary>
    Dictionary<EInventarioSlot, int> _checkBoxIndices = new Dictionary<EInventarioSlot, int>{
        { EInventarioSlot.Camiseta, 0},
        { EInventarioSlot.Pantalon, 1},
        { EInventarioSlot.Medias,   2},
        { EInventarioSlot.Balon,    3},
        { EInventarioSlot.Botas,    4},
    };
    /// <summary>
    /// Ids of items already shown; IsNew adds to it, and while it is null no item is reported as
    /// new.
    /// </summary>
    public Dictionary<string, bool> CheckedItems;
    [HideInInspector]
    public Dictionary<int, Item> StoreDataSource = new Dictionary<int, Item>();
    public int StoreTotalItems;

    [HideInInspector]
    public List<Item> EquipmentDataSource = new List<Item>();

    // Refresco pendiente por categoria
    private bool _updateRequested = false;
    /// <summary>
    /// Category most recently passed to Refresh; it keys the saved page numbers and every store
    /// fetch.
    /// </summary>
    private EInventarioSlot _requestedCategory;
    private Character _playerCharacter;
    private ControlesJugador _playerControls;

    /// <summary>
    /// Last page shown for each slot, created lazily by the two accessors below.
    /// </summary>
    private Dictionary<EInventarioSlot, int> _pageNumberSlots;

    // Items seleccionados
    private Equipo _selectedItems;

    public NavigationView ViewControls;

    /// <summary>
    /// Shows or hides the new-items marker for the slot, using p as the visibility.
    /// </summary>
    public void EnableNewForCategory(EInventarioSlot eInventarioSlot, bool p)
    {
        if (_checkBoxIndices.ContainsKey(eInventarioSlot))
        {
            int index = _checkBoxIndices[eInventarioSlot];
            NewCheckboxSprites[index].gameObject.SetActive(p);
        }
    }

    public void UpdateSelectedItem(Item it)
    {
        _selectedItems.SetEquipado(it);
    }

    #region Paginator

    /// <summary>
    /// Returns the saved page for the slot, or 0 for a slot not seen before, and stores that 0 so
    /// the map then holds an entry for it.
    /// </summary>
    public int GetPageNumberForCategory(EInventarioSlot slot)
    {
        // Creamos y rellenamos en caso necesario
        if (_pageNumberSlots == null)
        {
            _pageNumberSlots = new Dictionary<EInventarioSlot, int>();
        }

        int pageNumber = 0;
        if (!_pageNumberSlots.TryGetValue(slot, out pageNumber))
        {
            _pageNumberSlots[slot] = pageNumber;
        }

        return pageNumber;
    }

    public void SetPageNumberForSlot(EInventarioSlot slot, int page)
    {
        // Creamos y rellenamos en caso necesario
        if (_pageNumberSlots == null)
        {
            _pageNumberSlots = new Dictionary<EInventarioSlot, int>();
        }

        _pageNumberSlots[slot] = page;
    }

    #endregion

    /// <summary>
    /// Sets the localized, upper-cased title for the slot and requests a reload. The page jump
    /// itself happens in Update, so several calls in one frame cause a single reload for the last
    /// slot.
    /// </summary>
    public void Refresh(EInventarioSlot slot)
    {
        string titkeString = string.Empty;
        switch (slot)
        {
            case EInventarioSlot.Camiseta:
                titkeString = "jugador_camisetas";
                break;
            case EInventarioSlot.Pantalon:
                titkeString = "jugador_pantalones";
                break;
            case EInventarioSlot.Medias:
                titkeString = "jugador_medias";
                break;
            case EInventarioSlot.Botas:
                titkeString = "jugador_botas";
                break;
            case EInventarioSlot.Balon:
                titkeString = "jugador_balones";
                break;
        }
        TitleLabel.text = I18N.GetString(titkeString).ToUpper();
        _requestedCategory = slot;
        _updateRequested = true;
    }

    #region Nav Behaviour
    /// <summary>
    /// Each time the view opens it takes a fresh clone of the player's equipment, clears the paging
    /// lock and restarts the character setup. StopCoroutine with a string stops only a coroutine
    /// started with the same string, as SetupPlayer is here, so reopening the view never leaves two
    /// setups running.
    /// </summary>
    public void OnEnable()
    {
        Flecha360.SetActive(true);

        _playerCharacter = Player.GetComponentInChildren<Character>();
        _playerControls = Player.GetComponentInChildren<ControlesJugador>();

        // Crea una copia para actuar de forma independiente
        _selectedItems = DatosJugador.Jugador.equipo.Clone();
        _loadingPageData = false;

        StopCoroutine("SetupPlayer");
        StartCoroutine("SetupPlayer");
    }

    /// <summary>
    /// Puts the character back to the real equipment, undoing any preview made by TryItem.
    /// </summary>
    public void OnDisable()
    {
        if (Flecha360 != null)
        {
            Flecha360.SetActive(false);
        }

        // Restauramos el balon que pudiera haber sido mostrado durante la prueba
        _playerCharacter.ShowFromEquipo(DatosJugador.Jugador.equipo);
    }

    /// <summary>
    /// Hides the render texture and camera behind the spinner, polling at the end of each frame
    /// until the character's textures are loaded. It then shows the ball from the cloned equipment
    /// and resets the camera to the general zoom.
    /// </summary>
    IEnumerator SetupPlayer()
    {
        Spinner.SetActive(true);
        PlayerTexture.SetActive(false);
        PopupCamera.enabled = false;

        while (!_playerCharacter.IsReadyAndTexturesLoaded)
        {
            yield return new WaitForEndOfFrame();
        }

        _playerCharacter.ShowItem(_selectedItems.balon);
        Spinner.SetActive(false);
        PopupCamera.enabled = true;
        PlayerTexture.SetActive(true);

        _playerControls.CambiarZoom(EPosicionesCamaraJugador.General, true);
    }

    
    #endregion

    #region Panel items

    /// <summary>
    /// Compares by reference against the five slots of the cloned equipment, so a different Item
    /// instance with the same id does not count as selected.
    /// </summary>
    private bool IsSelected(Item it)
    {
        return _selectedItems.camiseta == it
            || _selectedItems.pantalon == it
            || _selectedItems.botas == it
            || _selectedItems.medias == it
            || _selectedItems.balon == it;
    }

    /// <summary>
    /// Reports an item as new only the first time its id is seen, and records the id at once, so a
    /// later redraw of the same cell shows it as not new.
    /// </summary>
    private bool IsNew(Item it)
    {
        if (CheckedItems == null)
        {
            return false;
        }

        var itemId = it.idobjeto.ToString();
        bool isnew = !CheckedItems.ContainsKey(itemId);
        if (isnew)
        {
            CheckedItems[itemId] = true;
        }
        return isnew;
    }

    #endregion


    /// <summary>
    /// Fills one page cell; cells whose index has no loaded item are hidden rather than left with
    /// stale content. Item clicks and purchases come back as OnItemSelected and OnItemBought
    /// messages sent to this object, and drag events inside the cell are redirected here as well.
    /// </summary>
    public override void FillElementForIndex(UIInfinitePageController controller, GameObject element, int index)
    {
        var item = GetItemFromIndex(index);

        if (item == null)
        {
            element.SetActive(false);
            return;
        }

        element.SetActive(true);
        var itemView = element.GetComponent<LockerItem>();
        if(itemView == null)
        {
            element.SetActive(false);
            return;
        }

        // InfiniteController puede ser un GameObject distinto o cualquier cosa o subclase que implemente UIInfiniteDataSource
        // pero el mensaje admitirá un UItem de vuelta ya que puede haberse movido de padre
        itemView.Controller = this.gameObject;
        itemView.SelectedMessage = "OnItemSelected";
        itemView.BoughtMessage = "OnItemBought";
        itemView.Configure(item, IsSelected(item), IsNew(item));


        // Captura los mensajes de drag asociados a this.gameobject
        var dragCapturers = itemView.GetComponentsInChildren<OnDragSend>();
        foreach (var dragCapturer in dragCapturers)
        {
            dragCapturer.Target = this.gameObject;
        }
    }

    /// <summary>
    /// Obtiene el item de la lista de items, ordena y actualiza la ui al mismo tiempo
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private Item GetItemFromIndex(int index)
    {
        if (index >= 0 && index < EquipmentDataSource.Count)
        {
            return EquipmentDataSource[index];
        }

        // Indices past the equipment list map to store offsets: with 3 equipment items, index 5
        // looks up store key 2, and a key not yet fetched gives null.
        int storeIndex = index - EquipmentDataSource.Count;
        Item storeItem = null;
        StoreDataSource.TryGetValue(storeIndex, out storeItem);
        return storeItem;
    }

    /// <summary>
    /// The total counts the whole store category, so the page count also covers pages not fetched
    /// yet.
    /// </summary>
    public override int GetTotalElements(UIInfinitePageController controller)
    {
        if (EquipmentDataSource != null)
        {
            return EquipmentDataSource.Count + StoreTotalItems;
        }

        return StoreTotalItems;
    }

    /// <summary>
    /// Saves the page under the current category so a later Refresh returns to it, then updates the
    /// buttons.
    /// </summary>
    public override void PageNumberChanged(UIInfinitePageController controller, int pageNumber)
    {
        // Salvamos la pagina actual correspondiente a la categoria
        SetPageNumberForSlot(_requestedCategory, pageNumber);
        UpdateNavigationButtons(pageNumber);
    }

    /// <summary>
    /// On page 0 of 3, first and previous are hidden, next and last are shown, and the label reads
    /// 1/3; on the last page the opposite pair is hidden.
    /// </summary>
    private void UpdateNavigationButtons(int pageNumber)
    {
        bool hasPrevPage = pageNumber > 0;
        bool hasNextPage = pageNumber < PageController.GetTotalPages() - 1;

        ViewControls.BtnFirst.SetActive(hasPrevPage);
        ViewControls.BtnPrev.SetActive(hasPrevPage);
        ViewControls.BtnNext.SetActive(hasNextPage);
        ViewControls.BtnLast.SetActive(hasNextPage);

        ViewControls.PageLabel.text = string.Format("{0}/{1}", pageNumber + 1, PageController.GetTotalPages());
    }

    /// <summary>
    /// Consumes the reload request once; GotoPage without animation makes the controller query this
    /// data source for the saved page.
    /// </summary>
    private void Update()
    {
        if (_updateRequested)
        {
            _updateRequested = false;
            // Next frame we will ask for the number of items on the current page
            PageController.GotoPage(GetPageNumberForCategory(_requestedCategory), false);
        }
    }

    /// <summary>
    /// Waits until the character is active and the player data has no pending requests, then
    /// records the item in the cloned equipment. A bought item is equipped through Controller, and
    /// a reload is requested so the cells redraw with the new selection. Any other item is only
    /// previewed on the character from the clone. The spinner stays up until the same wait
    /// condition holds again.
    /// </summary>
    private IEnumerator TryItem(Item it)
    {
        while (!_playerCharacter.isActiveAndEnabled || DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            yield return new WaitForEndOfFrame();
        }

        // Actualiza los tags de lo que tenemos seleccionado
        _selectedItems.SetEquipado(it);

        Spinner.SetActive(true);
        PlayerTexture.SetActive(false);
        PopupCamera.enabled = false;

        // Comprobamos si el item esta comprado
        if (it.state == Item.State.Bought)
        {
            Controller.EquipItem(it);
            _updateRequested = true;
        }
        else
        {
            _playerCharacter.ShowFromEquipo(_selectedItems, Config.CDN);
            _playerCharacter.ShowItem(_selectedItems.balon);
        }

        while (!_playerCharacter.isActiveAndEnabled || DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            yield return new WaitForEndOfFrame();
        }

        Spinner.SetActive(false);
        PlayerTexture.SetActive(true);
        PopupCamera.enabled = true;
    }

    // Controles nav
    bool _loadingPageData;
    /// <summary>
    /// The _loadingPageData flag lets only one page change run at a time, and taps made while it is
    /// set are dropped. Going back from page 0 asks for page -1, which ChangePageAndCheckRequest
    /// rejects while clearing the flag.
    /// </summary>
    public void PrevPage()
    {
        if (!_loadingPageData)
        {
            _loadingPageData = true;
            int index = GetPageNumberForCategory(_requestedCategory);
            ChangePageAndCheckRequest(index - 1, _requestedCategory);
        }
    }
    public void NextPage()
    {
        if (!_loadingPageData)
        {
            _loadingPageData = true;
            int index = GetPageNumberForCategory(_requestedCategory);
            ChangePageAndCheckRequest(index + 1, _requestedCategory);
        }
    }
    public void FirstPage()
    {
        if (!_loadingPageData)
        {
            _loadingPageData = true;
            int desiredPage = GetPageNumberForCategory(_requestedCategory);
            // Already on page 0, so the lock is released at once without a request.
            if (desiredPage != 0)
            {
                ChangePageAndCheckRequest(0, _requestedCategory);
            }
            else
            {
                _loadingPageData = false;
            }
        }
    }
    public void LastPage()
    {
        if (!_loadingPageData)
        {
            _loadingPageData = true;
            int currentPage = GetPageNumberForCategory(_requestedCategory);
            int desiredPage = PageController.GetTotalPages() - 1;
            // Already on or past the last page, so the lock is released without a request.
            if (currentPage < desiredPage)
            {
                ChangePageAndCheckRequest(desiredPage, _requestedCategory);
            }
            else
            {
                _loadingPageData = false;
            }
        }
    }

    // Controlador de carga
    private bool CheckAllItemsLoadedForClientPage(int firstIndex, int lastIndex, int totalItems)
    {
        // A page counts as loaded unless some index in it maps to a store offset below totalItems
        // with no cached item; indices past the end of the category are empty cells, not gaps.
        for (int i = firstIndex; i <= lastIndex; i++)
        {
            var item = GetItemFromIndex(i);
            if (item == null)
            {
                int storeIndex = i - EquipmentDataSource.Count;
                if (storeIndex >= 0 && storeIndex < totalItems)
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Moves to a page only after its store items are cached. Example with 6 items per page and 4
    /// equipment items: page 2 spans indices 12 to 17, which are store offsets 8 to 13. If any of
    /// them is missing and the category has 20 items, indexToAsk is min(13, 19) = 13, and with 10
    /// items per server page serverPage is 1. The controller goes to page 2 once that fetch
    /// returns, whatever its result.
    /// </summary>
    private void ChangePageAndCheckRequest(int desiredPage, EInventarioSlot category)
    {
        // La pagina es válida?
        if (desiredPage < 0 || desiredPage >= PageController.GetTotalPages())
        {
            _loadingPageData = false;
            return;
        }

        int firstIndex = desiredPage * PageController.ElementsPerPage;
        int lastIndex = firstIndex + PageController.ElementsPerPage - 1;

        int totalItems = DatosJugador.Jugador.tienda.GetTotalItemsForCategory(category);
        bool allLoaded = CheckAllItemsLoadedForClientPage(firstIndex, lastIndex, totalItems);


        if (!allLoaded)
        {
            // Pagina que tenemos que pedir
            Controller.pnFullScreen.ShowLoading(true);

            int indexToAsk = Mathf.Min(lastIndex - EquipmentDataSource.Count, totalItems - 1);
            int serverPage = indexToAsk / DatosJugador.Jugador.tienda.elementsperpage;
            Controller.GetStoreItems(category, serverPage, (ok) => {

                Controller.pnFullScreen.ShowLoading(false);
                _loadingPageData = false;
                PageController.GotoPage(desiredPage, PageController.Animated);
            });
        }
        else
        {
            _loadingPageData = false;
            // La pagina ya la tenemos cargada, pedimos directamente
            PageController.GotoPage(desiredPage, PageController.Animated);
        }
    }

    #region Callback from actions

    /// <summary>
    /// Tells every cell to run Deselect with the chosen item, without requiring a receiver, before
    /// the try-on starts.
    /// </summary>
    private void OnItemSelected(Item item)
    {
        PageController.SendMessageToElements("Deselect", item, SendMessageOptions.DontRequireReceiver);
        StartCoroutine(TryItem(item));
    }
    /// <summary>
    /// Purchases are ignored while the player data is still resolving earlier requests.
    /// </summary>
    private void OnItemBought(Item it)
    {
        if (!DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            Controller.BuyItem(it);
        }
    }

    #endregion

    /// <summary>
    /// For each slot where both the real and the cloned equipment hold an item, returns the cloned
    /// one if its id differs and it can be bought; slots empty on either side are skipped. Example:
    /// a real shirt with id 3 and a cloned shirt with id 7 and CanBuy true give [shirt 7].
    /// </summary>
    public List<Item> GetSelectedAndNotBoughtItems()
    {
        List<Item> result = new List<Item>();

        // Comprobamos si algún tag de compra no está en la lista de compras del jugador
        foreach (EInventarioSlot slot in System.Enum.GetValues(typeof(EInventarioSlot)))
        {
            Item itemAntiguo = DatosJugador.Jugador.equipo.GetItemSlot(slot);
            Item itemNuevoSinComprar = _selectedItems.GetItemSlot(slot);

            if (itemAntiguo != null && itemNuevoSinComprar != null)
            {
                if (itemAntiguo.idobjeto != itemNuevoSinComprar.idobjeto && itemNuevoSinComprar.CanBuy)
                {
                    result.Add(itemNuevoSinComprar);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Shows the given equipment on the character and then saves the character configuration.
    /// </summary>
    public void EquipPlayerAndSave(Equipo equipo)
    {
        _playerCharacter.ShowFromEquipo(equipo);
        _playerCharacter.SaveConfig();
    }
}
