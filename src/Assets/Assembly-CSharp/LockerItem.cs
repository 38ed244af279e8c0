/*
 * Drives one item tile: Configure fills its image, ability count, level and a price formatted for
 * the current language, then shows the sub-panels that match the item's state. Limited editions
 * also show remaining stock or a countdown that a coroutine refreshes every two seconds, plus a
 * discount badge. Clicks go through OnItemSelected: a first click selects the tile and sends
 * SelectedMessage with the item to the Controller object, and a click on an already selected
 * buyable tile sends BoughtMessage. Deselect clears the highlight when given a different item.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class LockerItem : MonoBehaviour
{
	[Serializable]
	public class AbilitiesViewContainer
	{
		public GameObject Container;

		public UILabel Label;
	}

	[Serializable]
	public class LockedViewContainer
	{
		public GameObject Container;

		public UILabel Label;

		public UITable CenterTable;
	}

	[Serializable]
	public class BuyViewContainer
	{
		public GameObject Container;

		public UILabel Price;

		public UISprite Icon;
	}

	[Serializable]
	public class SpecialEdContainer
	{
		public GameObject Container;

		public UILabel Label;

		public UISprite Icon;

		public UITable CenterTable;
	}

	[Serializable]
	public class DiscountContainer
	{
		public GameObject Container;

		public UILabel Label;
	}

	public UISprite Background;

	public UISprite SpriteNew;

	public UISprite SelectedSprite;

	public UIRemoteTexture RemoteTexture;

	public AbilitiesViewContainer AbilitiesView;

	public LockedViewContainer LockedView;

	public BuyViewContainer BuyView;

	public SpecialEdContainer SpecialEdView;

	public DiscountContainer DiscountView;

	/// <summary>
	/// Receives SelectedMessage and BoughtMessage through SendMessage with the item as argument; no
	/// receiver method is required.
	/// </summary>
	public GameObject Controller;

	/// <summary>
	/// Method name sent on first selection; when empty, nothing is sent.
	/// </summary>
	public string SelectedMessage;

	public string BoughtMessage;

	private Item _item;

	/// <summary>
	/// Whether the tile is highlighted; decides if the next click selects or buys.
	/// </summary>
	private bool _isSelected;

	/// <summary>
	/// With a null item only the fields are stored and no widget changes.
	/// </summary>
	public void Configure(Item item, bool isSelected, bool isNew)
	{
		_item = item;
		_isSelected = isSelected;
		if (item != null)
		{
			RemoteTexture.LoadTexture(Config.CDN, item.imagen);
			AbilitiesView.Label.text = item.totalincrementos.ToString();
			LockedView.Label.text = I18N.GetString("nivel").ToUpper() + " " + item.nivel;
			LockedView.CenterTable.repositionNow = true;
			// The price uses the current language's culture when its locale resolves; an unknown
			// locale logs a warning and falls back to default formatting, where N0 gives grouped
			// digits without decimals, e.g. 12345 as 12,345 in en-US.
			Idioma iDActual = Config.Configuracion.GetIdiomaActual();
			CultureInfo cultureInfo = null;
			if (iDActual != null)
			{
				try
				{
					cultureInfo = CultureInfo.GetCultureInfo(iDActual.locale_iso);
				}
				catch (Exception ex)
				{
					PRINOTRADebug.LogWarning("LockerItem:Configure " + ex.Message);
				}
			}
			if (cultureInfo == null)
			{
				BuyView.Price.text = item.precio.ToString("N0");
			}
			else
			{
				BuyView.Price.text = item.precio.ToString("N0", cultureInfo);
			}
			BuyView.Icon.spriteName = ((item.tiendaprecio == Item.PriceType.Shields) ? "iconoescudos" : "icono-dinero");
			// Stops any countdown left from an earlier item on this tile and hides the discount
			// badge, which only limited editions turn back on.
			StopAllCoroutines();
			DiscountView.Container.SetActive(false);
			// Locked tiles show level and abilities; Available adds the buy panel and the new
			// badge when isNew; AvailLimited also shows the special panel; Bought and Equipped
			// hide all three, Equipped with its own background.
			switch (item.state)
			{
			case Item.State.Locked:
				Background.spriteName = "bg_item";
				SpriteNew.gameObject.SetActive(false);
				LockedView.Container.SetActive(true);
				BuyView.Container.SetActive(false);
				AbilitiesView.Container.SetActive(true);
				SpecialEdView.Container.SetActive(false);
				break;
			case Item.State.Available:
				Background.spriteName = "bg_item";
				SpriteNew.gameObject.SetActive(isNew);
				LockedView.Container.SetActive(false);
				AbilitiesView.Container.SetActive(true);
				BuyView.Container.SetActive(true);
				SpecialEdView.Container.SetActive(false);
				break;
			case Item.State.AvailLimited:
				Background.spriteName = "bg_limitado";
				SpriteNew.gameObject.SetActive(false);
				LockedView.Container.SetActive(false);
				AbilitiesView.Container.SetActive(true);
				BuyView.Container.SetActive(true);
				SpecialEdView.Container.SetActive(true);
				break;
			case Item.State.Bought:
				Background.spriteName = "bg_item";
				SpriteNew.gameObject.SetActive(false);
				LockedView.Container.SetActive(false);
				AbilitiesView.Container.SetActive(false);
				BuyView.Container.SetActive(false);
				SpecialEdView.Container.SetActive(false);
				break;
			case Item.State.Equipped:
				Background.spriteName = "bg_equipado";
				SpriteNew.gameObject.SetActive(false);
				LockedView.Container.SetActive(false);
				AbilitiesView.Container.SetActive(false);
				BuyView.Container.SetActive(false);
				SpecialEdView.Container.SetActive(false);
				break;
			}
			if (item.state == Item.State.AvailLimited)
			{
				ConfigureLimitedEdition();
			}
			SetSelected(isSelected);
		}
	}

	/// <summary>
	/// Stock-limited items show the localized count without icon, time-limited ones show the icon
	/// and a countdown, others hide the special panel; a discount above zero shows the badge.
	/// </summary>
	private void ConfigureLimitedEdition()
	{
		if (_item.IsEdicionLimitadaStock())
		{
			SpecialEdView.Icon.gameObject.SetActive(false);
			// If the localized text is not a valid format string, the bare stock number is shown
			// instead.
			try
			{
				string @string = I18N.GetString("tienda_quedan");
				SpecialEdView.Label.text = string.Format(@string, _item.stock.ToString());
			}
			catch
			{
				SpecialEdView.Label.text = _item.stock.ToString();
			}
		}
		else if (_item.IsEdicionLimitadaTiempo())
		{
			ConfigureLimitedTimeEdition();
		}
		else
		{
			SpecialEdView.Container.SetActive(false);
		}
		SpecialEdView.CenterTable.repositionNow = true;
		if (_item.descuento > 0)
		{
			DiscountView.Container.SetActive(true);
			DiscountView.Label.text = _item.descuento.ToString();
		}
	}

	private void ConfigureLimitedTimeEdition()
	{
		SpecialEdView.Icon.gameObject.SetActive(true);
		StartCoroutine("LimitedTimeRoutine");
	}

	/// <summary>
	/// Never ends on its own; it runs until the tile's coroutines are stopped, as Configure does
	/// before reconfiguring.
	/// </summary>
	private IEnumerator LimitedTimeRoutine()
	{
		while (true)
		{
			if (_item != null)
			{
				TimeSpan timeLeft = _item.GetTimeLeft();
				SpecialEdView.Label.text = timeLeft.ToStringFormatShort();
			}
			yield return new WaitForSeconds(2f);
		}
	}

	private void SetSelected(bool isSelected)
	{
		_isSelected = isSelected;
		SelectedSprite.gameObject.SetActive(isSelected);
	}

	private void SendMessageToController(string msg)
	{
		if (Controller != null && !string.IsNullOrEmpty(msg))
		{
			Controller.SendMessage(msg, _item, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// A click on an already selected tile buys only for Available or AvailLimited items and does
	/// nothing otherwise.
	/// </summary>
	private void OnItemSelected()
	{
		if (_isSelected)
		{
			if (_item.state == Item.State.Available || _item.state == Item.State.AvailLimited)
			{
				BuyButtonClicked();
			}
		}
		else
		{
			SetSelected(true);
			SendMessageToController(SelectedMessage);
		}
	}

	private void BuyButtonClicked()
	{
		SendMessageToController(BoughtMessage);
	}

	private void OnClick()
	{
		OnItemSelected();
	}

	/// <summary>
	/// Compares by reference: the tile holding the given item keeps its highlight, and any other
	/// item clears it without notifying the Controller.
	/// </summary>
	private void Deselect(Item it)
	{
		if (_item != it)
		{
			SetSelected(false);
		}
	}
}
