/*
 * Sells in-game chips through OpenIAB on Google Play and iOS. Start makes the first instance a
 * persistent singleton and waits for the server manager to initialise; Init then reads
 * pipe-separated SKU and chip lists from server settings, maps each SKU to both stores and starts
 * OpenIAB. Once billing is supported the inventory is queried and owned SKUs are consumed. A
 * purchase is consumed when it succeeds, and each successful consume awards the chips paired with
 * its SKU through the server manager. OnEnable and OnDisable attach the event handlers only while
 * the component is enabled.
 */
using UnityEngine;
using System.Text;
using OnePF;
using MiniJSON;
using System;
using System.Collections.Generic;
using VelriNex;

public class InAppBillingManager : MonoBehaviour
{
    public static InAppBillingManager instance = null;

    public string publicKey = string.Empty;
    public string[] skuID;
    /// <summary>
    /// Parallel to skuID: getChip[i] is awarded for skuID[i], e.g. SKUs "a|b" with chips "100|500"
    /// award 500 for b.
    /// </summary>
    public int[] getChip;

    private bool _isInitialized;
    private Inventory _inventory;
    private string _label = string.Empty;
    private ServerManager SM;

    /// <summary>
    /// Ignored until billing is supported and for an index past the SKU list; the indicator shown
    /// here, keyed on this object, is hidden by the purchase success or failure handler.
    /// </summary>
    public void OnBuy(int id = 0)
    {
        Debug.Log("OnBuy:" + id);
        if (!_isInitialized)
        {

            return;
        }
        if (skuID.Length <= id)
        {
            return;
        }

        AdManager.ins.DeactiveInterstitial(100f);
        IndicatorManager.instance.Show(gameObject);
        OpenIAB.purchaseProduct(skuID[id], string.Empty);
    }

    void Start()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        StartCoroutine(_Init());
        this.gameObject.name = this.GetType().ToString();

    }

    void OnEnable()
    {
        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    void OnDisable()
    {
        OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    private System.Collections.IEnumerator _Init()
    {
        SM = ServerManager.instance;
        // Polls every 0.1 s, because Init reads server settings available only after the server
        // manager is initialised.
        while (!SM.isServerInited)
        {
            yield return new WaitForSeconds(0.1f);
        }
        Init();
    }
    private void Init()
    {

        publicKey = VelriNex.Server.GetBind("iab_public_key");
        string data1 = VelriNex.Server.GetBind("iab_sku_id");

        // A missing setting leaves skuID and getChip untouched and OpenIAB uninitialised, so OnBuy
        // stays ignored.
        if (data1 == string.Empty)
        {
            return;
        }

        string data2 = VelriNex.Server.GetBind("iab_get_chip");

        if (data2 == string.Empty)
        {
            return;
        }
        // "|"[0] is the char '|'; a piece that is not an integer becomes 0 through TryParse.
        var retarr = data2.Split("|"[0]);
        getChip = new int[retarr.Length];
        for (var i = 0; i < retarr.Length; i++)
        {
            int.TryParse(retarr[i], out getChip[i]);
        }

        skuID = data1.Split("|"[0]);


        for (var i = 0; i < skuID.Length; i++)
        {
            // The same SKU string serves as the store ID on both stores.
            OpenIAB.mapSku(skuID[i], OpenIAB_Android.STORE_GOOGLE, skuID[i]);
            OpenIAB.mapSku(skuID[i], OpenIAB_iOS.STORE, skuID[i]);
        }


        // checkInventory is off, but billingSupportedEvent still queries the inventory.
        var options = new Options()
        {
            checkInventoryTimeoutMs = 20000,
            discoveryTimeoutMs = 10000,
            checkInventory = false,
            storeKeys = new Dictionary<string, string> { { OpenIAB_Android.STORE_GOOGLE, publicKey } },
            storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT,
        };

        // Initialize OpenIAB
        OpenIAB.init(options);

    }
    private void billingSupportedEvent()
    {
        // The only place that sets _isInitialized, which OnBuy requires.
        _isInitialized = true;
        Debug.Log("billingSupportedEvent");
        OpenIAB.queryInventory(skuID);
    }

    private void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
    }

    private void queryInventorySucceededEvent(Inventory inventory)
    {
        Debug.Log("queryInventorySucceededEvent: " + inventory);


        if (inventory != null)
        {
            _label = inventory.ToString();
            _inventory = inventory;
            if (_inventory != null)
            {
                // Leftover purchases consumed here pass through consumePurchaseSucceededEvent, so
                // their chips are still awarded.
                for (var i = 0; i < skuID.Length; i++)
                {
                    if (_inventory.HasPurchase(skuID[i]))
                    {
                        OpenIAB.consumeProduct(_inventory.GetPurchase(skuID[i]));
                    }
                }
            }
        }
    }

    private void queryInventoryFailedEvent(string error)
    {
        Debug.Log("queryInventoryFailedEvent: " + error);
        _label = error;
    }

    private void purchaseSucceededEvent(Purchase purchase)
    {
        AdManager.ins.DeactiveInterstitial(1f);
        IndicatorManager.instance.Hide(gameObject);
        Debug.Log("purchaseSucceededEvent: " + purchase);
        _label = "PURCHASED:" + purchase.ToString();
        OpenIAB.consumeProduct(purchase);
    }

    private void purchaseFailedEvent(int errorCode, string errorMessage)
    {
        AdManager.ins.DeactiveInterstitial(1f);
        IndicatorManager.instance.Hide(gameObject);
        Debug.Log("purchaseFailedEvent: " + errorMessage);
        _label = "Purchase Failed: " + errorMessage;
    }

    private void consumePurchaseSucceededEvent(Purchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
        _label = "CONSUMED: " + purchase.ToString();

        var buyID = 0;
        // Linear search for the SKU's index, which ends equal to skuID.Length on no match; with
        // SKUs a,b and purchase b it stops at 1 and awards getChip[1].
        for (buyID = 0; buyID < skuID.Length; buyID++)
        {
            if (purchase.Sku == skuID[buyID])
            {
                break;
            }
        }

        if (buyID == skuID.Length)
        {
            Debug.Log("NotFound:" + purchase.Sku);
            return;
        }

        ServerManager.instance.ChipAPI("iab", getChip[buyID], delegate (bool res) { });

        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.buy(purchase.Sku);

    }


    private void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
        _label = "Consume Failed: " + error;
    }

    private string GetTransactionID(string receipt)
    {
        // The receipt is Base64 text of key = value; pairs in braces; swapping = for :, ; for ,
        // and dropping the comma before } makes JSON for MiniJSON.
        string data = Encoding.UTF8.GetString(Convert.FromBase64String(receipt)).Replace("\r", "").Replace("\n", "").Replace("=", ":").Replace(";", ",").Replace(",}", "}");
        Dictionary<string, object> obj1 = Json.Deserialize(data) as Dictionary<string, object>;
        // purchase-info is itself Base64, so : goes back to = to restore the padding the first
        // pass changed, then it is decoded and converted the same way.
        string purchase = obj1["purchase-info"].ToString().Replace(":", "=");
        string data2 = Encoding.UTF8.GetString(Convert.FromBase64String(purchase)).Replace("\r", "").Replace("\n", "").Replace("=", ":").Replace(";", ",").Replace(",}", "}");
        Dictionary<string, object> obj2 = Json.Deserialize(data2) as Dictionary<string, object>;
        return obj2["transaction-id"].ToString();
    }
}
