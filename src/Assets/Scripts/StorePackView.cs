/*
 * Fills one store pack entry: name, summed ability points, item icons, and either a locked notice
 * or a buy button with stock, countdown and discount details. Configure stores the pack and must
 * run before the Show methods, which all read it. It also points every drag contents component
 * under this view at the given panel. Clicks are forwarded to the controller object by SendMessage
 * with the pack as argument.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;

public class StorePackView : MonoBehaviour 
{
	#region Subclasses

    [Serializable]
    public class BuyButtonView
    {
        public GameObject Container;
        public UILabel CostLabel;
        public UILabel BuyLabel;
        public UILabel BeforeCostLabel;
        public GameObject BeforeCostContainer;
    }

    [Serializable]
    public class IconTableView
    {
        public UITable Container;
        public UILabel Label;
        public UISprite Icon;
    }

    [Serializable]
    public class DiscountContainer
    {
        public GameObject Container;
        public UILabel Label;
    }

    #endregion

	#region Attributes

	// Public attributes

    public UILabel NameLabel;
    public UILabel AbilityPointsLabel;
    public UISprite LockedBgSprite;
    public UIRemoteTexture[] RemoteTextures;
    public BuyButtonView ButtonView;
    public IconTableView LockedView;
    public IconTableView TimeLeftView;
    public DiscountContainer DiscountView;

    [HideInInspector]
    public GameObject Controller;

    [HideInInspector]
    public UIDragPanelContents DragPanelContents;

    // Private attributes

    private PackTienda myPack;

	#endregion

    #region Methods
    // Public methods

    public void Configure(PackTienda pack, GameObject controller, UIDraggablePanel dragPanel)
    {
        this.myPack = pack;
        this.Controller = controller;
        // Stops a countdown coroutine left from a previously shown pack before ShowContainers may
        // start a new one.
        this.StopAllCoroutines();
        this.ShowNameAndAbilities();
        this.ShowItemIcons();
        this.ShowContainers();
        DragPanelContents.draggablePanel = dragPanel;
        var contents = this.GetComponentsInChildren<UIDragPanelContents>();
        foreach (var content in contents) { content.draggablePanel = dragPanel; }
    }

    public void ShowNameAndAbilities()
    {
        this.NameLabel.text = this.myPack.nombre.ToUpper();

        int suma = 0;
        // Items with 5, 3 and 2 increments give the label 10.
        foreach (Item i in this.myPack.objetos) {
            suma += i.totalincrementos;
        }
        this.AbilityPointsLabel.text = suma.ToString();
    }

    public void ShowItemIcons()
    {
        // Hiding every slot first keeps hidden any slot beyond this pack's item count, or any slot
        // whose item or image is null.
        for (int i = 0; i < RemoteTextures.Length; i++) { RemoteTextures[i].gameObject.SetActive(false); }

        for (int i = 0; i < RemoteTextures.Length && i < myPack.objetos.Count; i++)
        {
            var item = myPack.objetos[i];
            var remote = RemoteTextures[i];

            if (item != null && item.imagen != null)
            {
                remote.gameObject.SetActive(true);
                remote.LoadTexture(Config.CDN, item.imagen);
            }
        }
    }

    private void ShowContainers()
    {
        // A pack whose level equals the player's level is shown as buyable.
        if (this.myPack.nivel > DatosJugador.Jugador.recursos.nivel) {
            this.ShowLocked();
        } else {
            this.ShowBuyButton();
            this.ShowStockOrTimeLeft();
            this.ShowDiscount();
        }
    }

    private void ShowBuyButton()
    {
        this.LockedBgSprite.gameObject.SetActive(false);
        this.LockedView.Container.gameObject.SetActive(false);

        this.ButtonView.Container.SetActive(true);
        // Formatted with the current language's culture, so 12345 reads 12,345 in English or
        // 12.345 in Spanish.
        this.ButtonView.CostLabel.text = this.myPack.GetCoste(0).ToString("N0", CultureInfo.GetCultureInfo(Config.Configuracion.GetIdiomaActual().locale_iso));
        
        // Hidden here and shown again by ShowDiscount, which runs afterwards.
        this.DiscountView.Container.SetActive(false);
    }
		
	private void ShowStockOrTimeLeft()
	{
		if (this.myPack.IsEdicionLimitadaStock()) {
			this.TimeLeftView.Container.gameObject.SetActive(true);
			this.TimeLeftView.Icon.gameObject.SetActive(false);
            try {
                string pattern = I18N.GetString("tienda_quedan");
                // A pattern that string.Format rejects throws, and the catch shows the bare stock
                // number instead.
                this.TimeLeftView.Label.text = string.Format(pattern, this.myPack.stock.ToString("N0"));
            } catch (Exception e) {
                PRINOTRADebug.LogWarning("StorePackView:ShowStockOrTimeLeft: Bad format " + e.Message);
                this.TimeLeftView.Label.text = this.myPack.stock.ToString("N0");
            }
			// Lets the table lay out the label again now that the icon is hidden.
			this.TimeLeftView.Container.repositionNow = true;

        } else if (this.myPack.IsEdicionLimitadaTiempo()) {
            this.ConfigurePackTimeLeft();

        } else {
			this.TimeLeftView.Container.gameObject.SetActive(false);
		}
	}

    private void ShowDiscount()
    {
        if (this.myPack.descuento > 0f) {
            this.DiscountView.Container.SetActive(true);

            this.ButtonView.BeforeCostContainer.SetActive(true);
            this.ButtonView.BuyLabel.gameObject.SetActive(false);

            // Percentage
            int discountPercentage = (int)Math.Round((myPack.descuento * 100), MidpointRounding.AwayFromZero);
            this.DiscountView.Label.text = discountPercentage.ToString();

            // Before-coste
            int beforePrice = (int)Math.Round(myPack.price / (1 - myPack.descuento));
            this.ButtonView.BeforeCostLabel.text = beforePrice.ToString("N0");
            
        } else {
            this.DiscountView.Container.SetActive(false);

            this.ButtonView.BeforeCostContainer.SetActive(false);
            this.ButtonView.BuyLabel.gameObject.SetActive(true);
        }
    }

    private void ConfigurePackTimeLeft()
    {
        this.StartCoroutine(this.PackTimerRoutine());
    }

    IEnumerator PackTimerRoutine()
    {
        this.TimeLeftView.Container.gameObject.SetActive(true);
        this.TimeLeftView.Icon.gameObject.SetActive(true);
        // Refreshes the countdown every 2 seconds until the coroutine is stopped, for example by
        // StopAllCoroutines in Configure.
        while (true) {
            if (this.myPack != null) {
                TimeSpan restante = myPack.GetTimeLeft();
                this.TimeLeftView.Label.text = restante.ToStringFormatShort();
                this.TimeLeftView.Container.repositionNow = true;
            }
            yield return new WaitForSeconds(2f);
        }
    }

    private void ShowLocked()
    {
        this.LockedBgSprite.gameObject.SetActive(true);
        this.ButtonView.Container.SetActive(false);
        this.TimeLeftView.Container.gameObject.SetActive(false);

        this.LockedView.Container.gameObject.SetActive(true);
        // Pack level 12 shows the translated word for level in upper case, followed by 12.
        this.LockedView.Label.text = I18N.GetString("nivel").ToUpper() + " " + this.myPack.nivel;
        this.LockedView.Container.repositionNow = true;
    }

    // Messages received methods

    private void OnBuyButtonClicked()
    {
        if (this.Controller != null) {
            // DontRequireReceiver means a controller without an OnBuyPack handler raises no error.
            this.Controller.SendMessage("OnBuyPack", this.myPack, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnClick()
    {
        if (this.Controller != null) {
            // Selecting the pack itself sends OnPackSelected in the same way.
            this.Controller.SendMessage("OnPackSelected", this.myPack, SendMessageOptions.DontRequireReceiver);
        }
    }

    #endregion
}
