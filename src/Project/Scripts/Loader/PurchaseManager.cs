using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using JsonFx;
using JsonFx.Json;

using PRINOTRA;
using static Tienda;

/// <summary>
/// Version Android. <br></br>
/// 
/// Manager de compras de stores generico <br></br>
/// 
/// </summary>
public class PurchaseManager : MonoSingleton<PurchaseManager>
{
	#region PRIVATE_VARIABLE
	/// <summary>
	/// Request shape saved to prefs by SetTransaccionPendiente and read back by
	/// GetTransaccionPendiente, so these fields are what a restored pending purchase carries.
	/// </summary>
	private class ProductRequest
	{
		public string id;       // IDENTIFICADOR UNICO (MARK)
		public string product;
		public bool dinero;
		public Transaccion transaction;

		public string receipt;
		public bool isPendiente;
	}
    class ProductRequestWithCallback : ProductRequest
    {
        public PurchaseCallback callback;
    }


	private GameObject _delegate;
	private InternalPurchaseCallback _purchaseCallback;
	
	/// <summary>
	/// _requestQueue holds purchases not yet started and _signQueue holds receipts waiting for
	/// server validation; the main loop never starts a purchase while _signQueue has entries.
	/// </summary>
	private Queue<ProductRequestWithCallback> _signQueue;
	private Queue<ProductRequestWithCallback> _requestQueue;
	private Transaccion _currentTransaction;
	
	private bool _initialized = false;

    #endregion

    #region PUBLIC_METHODS

    // Properties

    public bool Available { get { return true; } }
	public bool Ready { get { return AndroidBillingHelper.StoreKitIsReady(); } }


    // Public methods

    /// <summary>
    /// Initialize manager, it will create a new obj and bind all required events
    /// </summary>
    public override void Init ()
	{
		base.Init ();
		
		// Only the first Init registers the native notification object and builds the queues; a
		// second build would drop queued requests.
		if (!_initialized) {
			_initialized = true;
			
			// añadimos refe al objeto PurchaseManager
			AndroidBillingHelper.StoreKitSetNotificationObject(gameObject.name, "PurchaseSuccess", "PurchaseFailed");
			
			_requestQueue = new Queue<ProductRequestWithCallback> ();
			_signQueue = new Queue<ProductRequestWithCallback> ();
			
			// comprobamos ha habido algún error en la última compra (off y reconectar a iap)
			StopCoroutine("PurchaseManagerMainLoop");
			// Started by name so StopCoroutine with the same string can stop them; stopping first
			// keeps a single copy of each loop running.
			StopCoroutine("PurchaseManagerSignatureLoop");
			StartCoroutine("PurchaseManagerMainLoop");		
			StartCoroutine("PurchaseManagerSignatureLoop");		
		}
	}

	public Product[] GetProductList(string[] ids) {
		List<Product> arrayOfProds = new List<Product>();
		foreach (string hash in ids) {
			AndroidBillingHelper.Product product = null;

				product = AndroidBillingHelper.GetProduct(hash);

			if (product != null) {
				arrayOfProds.Add(new Product() { id = product.id,
					title = product.title,
					description = product.description,
					price = product.price,
					currency_code = product.currency_code,
					cents = product.cents
				});
			}
		}
		
		return arrayOfProds.ToArray();
	}

	/// <summary>
	/// Adds the product identifier.Remember to use the identifier defined in the store:: GooglePlay/AppStore
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void AddProductId (string id)
	{
		AndroidBillingHelper.StoreKitAddProductId(id);
	}

    /// <summary>
    /// 	Fetchs the products added in AddProductId.
    /// </summary>
    public void FetchProducts ()
	{
		AndroidBillingHelper.StoreKitFetchProducts();
	}

	/// <summary>
	/// 	Purchase the specified product.
	/// </summary>
	/// <param name="id">product has to be the id that identify in the store</param>
	public bool Purchase (string id)
	{
		return AndroidBillingHelper.StoreKitPurchaseProduct(id);
	}

	/// <summary>
	/// 
	/// Start the purchase validation process. "callback" will be called once the request complete or error
	/// </summary>
	public void StartPurchase (string id, string product, bool dinero, PurchaseCallback callback)
	{
		ProductRequestWithCallback req = new ProductRequestWithCallback ();
		req.id = id; 
		req.product = product;
		req.dinero = dinero;
		req.callback = callback;
		
		// Only queues the request. Init must have run first, since it creates _requestQueue; the
		// main loop handles one request at a time once the store is Ready and nothing is waiting
		// for validation.
		_requestQueue.Enqueue (req);
	}


    /// <summary>
    ///     Sets the notification object. Some messages will be send to this obj. Messages: "PurchaseSuccess"
    /// 		  "PurchaseSuccess has a string argument which is a json of a receipt, "PurchaseFailed" has a string
    /// 		 argument which is the error description.
    /// </summary>
    public void SetNotificationObject (GameObject obj)
	{
		_delegate = obj;
	}
	
	/// <summary>
	/// Invoked by native code to inform that a purchase has complete and a receipt was returned. Receipt is a json receipt.
	/// 
	/// At this point you should verify the transaction with you server.
	/// </summary>
	/// <param name="receipt">Json string with the receipt</param>
	private void PurchaseSuccess (string receipt)
	{
        // A receipt arriving from the store at runtime is treated as not pending.
        PurchaseSuccess(receipt, false);
	}

    private void PurchaseSuccess (string receipt, bool isPendiente) {
        Debug.Log("PurchaseManager:Success ");
        // Dispatch order: a UI delegate takes the receipt first, then the in-progress purchase
        // delegate set by the main loop. Only when neither exists and no transaction is running is
        // the receipt matched to a saved earlier request and sent to validation.
        if (_delegate != null) // If UI is showed
        {
            _delegate.SendMessage("PurchaseSuccess", receipt, SendMessageOptions.RequireReceiver);
        }
        else if (_purchaseCallback != null) // If StartPurchase was use directly
        {
            _purchaseCallback(true, receipt);
        }
        else if (_currentTransaction == null) // if is not purchasing manually then it most be a pending purchase that failed
        {
            Debug.Log("PurchaseManager: Enqueue saved and unfinished last transaction ... ");

            // If no saved request matches the receipt, nothing is queued.
            ProductRequest lastRequest = GetTransaccionPendiente(receipt);

            if (lastRequest != null)
            {
                ProductRequestWithCallback r = new ProductRequestWithCallback();

                r.dinero = lastRequest.dinero;
                r.id = lastRequest.id;
                r.product = lastRequest.product;
                r.transaction = lastRequest.transaction;
                // Nobody waits on a restored purchase; the signature loop skips a null callback.
                r.callback = null;
                r.receipt = receipt;
                r.isPendiente = isPendiente;
                _signQueue.Enqueue(r);
            }
        }

        // Fires on every success, whichever branch handled the receipt.
        AppsflyerStart.instance.PurchaseEvent();
    }


	/// <summary>
	/// Invoked by native code to inform that a purchase has failed, cancelled, etc. Error is a description of the error
	/// </summary>
	/// <param name="error">Error.</param>
	private void PurchaseFailed (string error)
	{
		Debug.Log("PurchaseManager:Failed");
		if (_delegate != null) {
			_delegate.SendMessage("PurchaseFailed", error, SendMessageOptions.RequireReceiver);
		} else if (_purchaseCallback != null) {
			_purchaseCallback(false, error);
		}
	}

	/// <summary>
	/// Core Logic 
	/// 
	/// Handles product's purchases and sign request
	/// 
	/// </summary>
	private IEnumerator PurchaseManagerMainLoop()
	{
		Debug.Log("Starting PurchaseManager Loop ... ");
		while (!Ready) {
			yield return new WaitForEndOfFrame();
		}
		
		Debug.Log("Loop Started !");
		
        // On startup, receipts the store still lists as waiting to be consumed are replayed with
        // isPendiente true, so they reach validation before any new purchase. A JSON array of
        // receipt strings is expected.
        string pendingRequests = AndroidBillingHelper.StoreKitGetProductWaitingConsume();
             
            if(!string.IsNullOrEmpty(pendingRequests)) {
         	var arrayRes = JsonReader.Deserialize<string[]>(pendingRequests);
                
        	Debug.Log("Restoring android receipts ... "); 
        
	        // fill the queue with all pending transactions
	        
            	foreach(string receiptsPending in arrayRes) {
                	PurchaseSuccess(receiptsPending, true);
            	}
            }
          
		while (true) {
			// wait for pending signatures and buy requests
			
			while (_signQueue.Count != 0 || _requestQueue.Count == 0) {
				yield return new WaitForEndOfFrame();
			}
			
			// get next request from queue 
			ProductRequestWithCallback _currentRequest = _requestQueue.Dequeue ();
			_currentTransaction = null;

			// The server creates a transaction before the store is asked to charge; its delegate
			// sets this flag and the loop polls it once per frame.
			bool _validateFinished = false;
			ErrorRedBase _error = null;

			
			Debug.Log ("PurchaseManager:StartPurchase: product " + _currentRequest.product);
			
			// Create a transaction for current product
			
			StartCoroutine(UtilidadesRedTienda.SetCompra(_currentRequest.dinero, _currentRequest.id,
				delegate(ErrorRedBase error, Transaccion respuesta) {
					_validateFinished = true;
					_error = error;
					_currentRequest.transaction = respuesta;
				}
			));

			while (!_validateFinished)
				yield return new WaitForEndOfFrame();
			
			if (_error.isOK)
			{
				_currentTransaction = _currentRequest.transaction;
                // Persisted under a key built from the product id, so a receipt arriving after a
                // restart can be matched back to this request.
                SetTransaccionPendiente(_currentRequest);
			}
			else
            {
				PRINOTRADebug.LogWarning ("PurchaseManager:StartPurchase: Error from server " + _error.mensaje);

				// With a callback, the server error is reported and the store purchase is skipped.
				if (_currentRequest.callback != null)
                {
					_currentRequest.callback(_error);
					_currentTransaction = null;
					
                    yield return new WaitForEndOfFrame();
					continue;
				}
			}
			
			// -------- Now we have a valid transaction -------
			
			Debug.Log ("PurchaseManager:StartPurchase: Starting real purchase ... ");
			
			// start real purchase 
			bool _purchaseFinished = false;
			bool _purchaseOK = false;
			string _receiptOrError = string.Empty;
			// PurchaseSuccess and PurchaseFailed call this delegate only while it is set. It is
			// cleared right after the result, so later native messages take the other branches.
			_purchaseCallback = delegate(bool ok, string signature) {
				_purchaseFinished = true;
				_purchaseOK = ok;
				_receiptOrError = signature;
			};
			
			Purchase (_currentRequest.product);
			while (!_purchaseFinished)
				yield return new WaitForEndOfFrame();
			
			_purchaseCallback = null;
			
			// Verify if purchase was ok 
			if (_purchaseOK)
				Debug.Log ("PurchaseManager:StartPurchase: Store purchase is OK !");
			else {
				PRINOTRADebug.LogWarning ("PurchaseManager:StartPurchase: Store purchase failed or cancelled !");
				
				if (_currentRequest.callback != null) {
					bool _purchaseCancelled = false;
					// Tells the server to cancel the transaction and passes the store's error
					// text; the response is ignored and only completion is awaited.
					StartCoroutine(UtilidadesRedTienda.CancelarCompra(_currentRequest.transaction.idtransaccion, _receiptOrError,
						delegate(ErrorRedBase error, string respuesta) {
							_purchaseCancelled = true;
						}
					));

					while (!_purchaseCancelled)
						yield return new WaitForEndOfFrame();
					
					_error = new ErrorRedBase ();
					// Code 42 with the localized title and body is what the caller receives for a
					// failed or cancelled store purchase.
					_error.codigo = 42;
					_error.titulo = I18N.GetString("error_compra_titulo");
					_error.mensaje = I18N.GetString("error_compra_cuerpo");

					_currentRequest.callback(_error);
					_currentTransaction = null;
					yield return new WaitForEndOfFrame();
					continue;
				}
			}
			
			Debug.Log  ("PurchaseManager:StartPurchase: Enqueue receipt");
			_currentRequest.receipt = _receiptOrError;
			// Validation is done by PurchaseManagerSignatureLoop; the main loop stays idle until
			// _signQueue empties.
			_signQueue.Enqueue (_currentRequest);
            
            _currentTransaction = null;
			
			// Prepare next iteration
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// 
	/// Handles all signature verifications with server
	/// 
	/// </summary>
	private IEnumerator PurchaseManagerSignatureLoop()
	{
		Debug.Log ("Starting PurchaseManager Signature Loop ... ");
		
		while (!Ready) {
			yield return new WaitForEndOfFrame();
		}
		
		Debug.Log("Signature Loop Started !");

        while (true) {
            ErrorRedBase _error = null;

        	// Ready is checked on every pass, so validation pauses whenever the store is not
        	// ready.
        	while (!Ready || _signQueue.Count == 0) {
        		yield return new WaitForEndOfFrame();
        	}
        	
        	// Get receipt form queue
        	ProductRequestWithCallback _requestForSigning = _signQueue.Dequeue();

        	Debug.Log("PurchaseManager:VerifyPurchase: Verifying signature .... ");
        	// Verify and acknowledge purchase on server   

            string transaction_id = _requestForSigning.receipt;

            string receipt_data = string.Empty;

            string user_id = "1";
            string state = "1";
            string key = "YOUR_SIGNATURE_KEY";

            // The signature concatenates device UUID, receipt, user id, key and state in that
            // order with no separators. Its MD5 must match the server's, so order and values have
            // to agree with the server side.
            user_id = Config.Cuenta.idusuario.ToString();

            /*Es la signatura que debe de coincidir con el md5 de la signatura generada en servidor
                      con los parámetros que enviamos en el html post*/

            string _serverSignature = string.Format("{0}{1}{2}{3}{4}",
                PRINOTRA.PlatformInfo.DeviceUUID,
                transaction_id,
                user_id,
                key,
                state
                );
               
            bool _signatureVerified = false;
           StartCoroutine(UtilidadesRedTienda.ValidarCompra(_requestForSigning.transaction.idtransaccion,
                PRINOTRA.CryptoManager.Encrypt(transaction_id, CryptoManager.GlobalKey),
            	receipt_data,
                /*Es la signatura que debe de coincidir con el md5 de la signatura generada en servidor
                 con los parámetros que enviamos en el html post*/
                ComunRed.Md5Sum(_serverSignature),
                1, // OK
                delegate(ErrorRedBase error, string data) {
					_error = error;
					_signatureVerified = true;

                    // Runs once the server answers, whatever the error carries, and never on
                    // Kindle. The product is consumed only after that answer.
                    if (!BALF_Settings.Instance.IsKindle)
                    {
                        AndroidBillingHelper.StoreKitConsumeProduct(_requestForSigning.product);

                        if (_requestForSigning.isPendiente)
                        {
                            Debug.Log("Procesado un pago viejo");
                          ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("aviso_pagopendiente_procesado"));
                        }
                    }

				}
            ));

			while (!_signatureVerified) {
				yield return new WaitForEndOfFrame();
			}

			Debug.Log ("PurchaseManager:Verify: Signature verified ... " + _error.isOK);

			// Runs after every validation, successful or not.
			Config.ConfigActual.config.ClearPublicidadFija();
			Config.ClearBanners();

			if (_requestForSigning.callback != null) {
				_requestForSigning.callback (_error);
				_currentTransaction = null;
			}
        }
	}

	// Methods
	
	/// <summary>
	/// 	Cleanup local storage include android cache
	/// 
	/// </summary>
	public void Cleanup() {
		AndroidBillingHelper.StoreKitClear();
	}
	#endregion

	#region PRIVATE_METHODS
	/// <summary>
	/// On Kindle, or when no product id can be read from the receipt, the bare key without a
	/// product suffix is read.
	/// </summary>
	private ProductRequest GetTransaccionPendiente(string receipt)
	{
		string productId = null;

        if(!BALF_Settings.Instance.IsKindle) {
		    productId = AndroidBillingHelper.GetProductDeRecibo(receipt);
        }



        if (productId != null)
        {
            return PRINOTRAExtensions.GetObjectPrefs<ProductRequest>("PurchaseManager:CurrentPurchase" + productId);
        }
        else
        {
            return PRINOTRAExtensions.GetObjectPrefs<ProductRequest>("PurchaseManager:CurrentPurchase");
        }
    }

    private void SetTransaccionPendiente(ProductRequest _currentRequest)
    {
        // One slot per product id, e.g. prefix plus "coins_100". A second purchase of the same
        // product overwrites the first.
        PRINOTRAExtensions.SetObjectPrefs("PurchaseManager:CurrentPurchase" + _currentRequest.product, _currentRequest);
    }

    #region API

    /// <summary>
    /// Product store
    /// </summary>
    public class Product {
        public string id;          /// identificador
		public string title;       /// titulo/nombre del producto en el  store
		public string description; /// descripcion del producto en el store
 		/// <summary>
 		/// Integer price in hundredths of the currency unit.
 		/// </summary>
 		public int cents;          /// precio en centimos
		public string price;       /// precio en texto
		public string currency_code; /// codigo de moneda en ISO 4217
    }

	/// <summary>
	/// Used internally while the store purchase is in progress
	/// </summary>
	private delegate void InternalPurchaseCallback(bool ok, string signature);

	/// <summary>
	/// Used by StartPurchase
	/// </summary>
    public delegate void PurchaseCallback(ErrorRedBase error);
    #endregion
    #endregion
}
