// Stand-in for the game's Android in-app billing plugin (AndroidBillingHelper, AndroidBillingHelper.Product):
// billing answers unpaid. The store is "ready" and knows every product id asked for (with no price: the
// price texts are empty and cents 0), no product is ever owned, and every purchase is answered at once
// with "PurchaseFailed" (cancelled) sent to the notification object, as the native plugin sends it.
//
// Test hook (only tests call this): AndroidBillingHelper.TestSetPurchase(productId, receipt) makes the next
// StoreKitPurchaseProduct(productId) succeed: "PurchaseSuccess" is sent with that receipt, the receipt then
// waits to be consumed (StoreKitGetProductWaitingConsume, GetProductDeRecibo) until StoreKitConsumeProduct.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AndroidBillingHelper
{
    public class Product
    {
        public string id;
        public string title;
        public string description;
        public string price;
        public string currency_code;
        public int cents;
    }

    private static readonly List<string> _productIds = new List<string>();
    private static readonly Dictionary<string, string> _comprasDePrueba = new Dictionary<string, string>();   // producto -> recibo
    private static readonly Dictionary<string, string> _recibosPorConsumir = new Dictionary<string, string>(); // recibo -> producto
    private static string _objetoNotificacion;
    private static string _metodoExito;
    private static string _metodoFallo;

    /// <summary>Only tests call this: the next purchase of productId succeeds with that receipt.</summary>
    public static void TestSetPurchase(string productId, string receipt)
    {
        lock (_comprasDePrueba)
            _comprasDePrueba[productId] = receipt;
    }

    public static void StoreKitSetNotificationObject(string gameObjectName, string successMethod, string failMethod)
    {
        _objetoNotificacion = gameObjectName;
        _metodoExito = successMethod;
        _metodoFallo = failMethod;
    }

    public static bool StoreKitIsReady()
    {
        return true;
    }

    public static void StoreKitAddProductId(string productId)
    {
        if (!string.IsNullOrEmpty(productId) && !_productIds.Contains(productId))
            _productIds.Add(productId);
    }

    public static void StoreKitFetchProducts()
    {
        Debug.Log("AndroidBillingHelper: products known (no prices here): " + string.Join(", ", _productIds.ToArray()));
    }

    public static void StoreKitClear()
    {
        _productIds.Clear();
    }

    public static Product GetProduct(string productId)
    {
        if (string.IsNullOrEmpty(productId))
            return null;
        return new Product
        {
            id = productId,
            title = productId,
            description = string.Empty,
            price = string.Empty,
            currency_code = string.Empty,
            cents = 0
        };
    }

    public static bool StoreKitPurchaseProduct(string productId)
    {
        string recibo = null;
        lock (_comprasDePrueba)
        {
            if (productId != null && _comprasDePrueba.TryGetValue(productId, out recibo))
                _comprasDePrueba.Remove(productId);
        }

        if (recibo != null)
        {
            _recibosPorConsumir[recibo] = productId;
            Notificar(_metodoExito, recibo);
        }
        else
        {
            Notificar(_metodoFallo, "Purchase of " + productId + " cancelled: no payment here");
        }
        return true;
    }

    public static string StoreKitGetProductWaitingConsume()
    {
        if (_recibosPorConsumir.Count == 0)
            return null;
        return JsonFx.Json.JsonWriter.Serialize(_recibosPorConsumir.Keys.ToArray());
    }

    public static string GetProductDeRecibo(string receipt)
    {
        string producto;
        if (receipt != null && _recibosPorConsumir.TryGetValue(receipt, out producto))
            return producto;
        return null;
    }

    public static void StoreKitConsumeProduct(string productId)
    {
        foreach (string recibo in _recibosPorConsumir.Where(p => p.Value == productId).Select(p => p.Key).ToList())
            _recibosPorConsumir.Remove(recibo);
    }

    private static void Notificar(string metodo, string argumento)
    {
        if (string.IsNullOrEmpty(_objetoNotificacion) || string.IsNullOrEmpty(metodo))
        {
            Debug.LogWarning("AndroidBillingHelper: no notification object for " + metodo);
            return;
        }
        GameObject objeto = GameObject.Find(_objetoNotificacion);
        if (objeto == null)
        {
            Debug.LogWarning("AndroidBillingHelper: notification object '" + _objetoNotificacion + "' not found");
            return;
        }
        objeto.SendMessage(metodo, argumento, SendMessageOptions.DontRequireReceiver);
    }
}
