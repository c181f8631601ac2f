// Stands in for the mobile store and sign-in plug-in (SA_Singleton, UM_GameServiceManager, UM_InAppPurchaseManager and their data).
// Sign-in connects as UM_GameServiceManager.LocalPlayerId. Purchases always fail (unpaid); only a test's own call may set
// UM_InAppPurchaseManager.TestPaid to make them succeed. Nothing in the game or the example sets it.
using System;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static bool HasInstance { get { return _instance != null; } }

    // Made on first use, on its own object that survives scene loads.
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }
}

public class UM_PlayerTemplate
{
    public string PlayerId { get; private set; }
    public string Name { get; private set; }

    public UM_PlayerTemplate(string playerId, string name)
    {
        PlayerId = playerId;
        Name = name;
    }
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
    // Host setting: the id and name of the local player.
    public static string LocalPlayerId = "player1";

    public static event Action OnPlayerConnected = delegate { };
    public static event Action OnPlayerDisconnected = delegate { };

    private bool _connecting;

    public bool IsConnected { get; private set; }
    public UM_PlayerTemplate Player { get; private set; }

    // Like the service, the answer comes later: on the next frame.
    public void Connect()
    {
        _connecting = true;
    }

    private void Update()
    {
        if (!_connecting) return;
        _connecting = false;
        Player = new UM_PlayerTemplate(LocalPlayerId, LocalPlayerId);
        IsConnected = true;
        OnPlayerConnected();
    }
}

public class UM_InAppProduct
{
    public string id { get; private set; }
    public string Title { get; private set; }
    public string Description { get; private set; }
    public string LocalizedPrice { get; private set; }
    public string CurrencyCode { get; private set; }
    public float ActualPriceValue { get; private set; }

    public UM_InAppProduct(string id, int skulls, float price)
    {
        this.id = id;
        Title = skulls + " Skulls (Store)";
        Description = skulls + " skulls";
        LocalizedPrice = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        CurrencyCode = "USD";
        ActualPriceValue = price;
    }
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public string token;
}

public class UM_PurchaseResult
{
    public bool isSuccess { get; internal set; }
    public UM_InAppProduct product { get; internal set; }
    public GooglePurchaseTemplate Google_PurchaseInfo { get; internal set; }
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    // Test switch: purchases succeed only while a test has set this.
    public static bool TestPaid;

    public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction = delegate { };

    private static readonly UM_InAppProduct[] Products =
    {
        new UM_InAppProduct("skulls0", 100, 0.99f),
        new UM_InAppProduct("skulls1", 550, 4.99f),
        new UM_InAppProduct("skulls2", 1200, 9.99f),
        new UM_InAppProduct("skulls3", 2500, 19.99f),
        new UM_InAppProduct("skulls4", 6500, 49.99f)
    };

    public void Init()
    {
    }

    public UM_InAppProduct GetProductById(string id)
    {
        return Array.Find(Products, p => p.id == id);
    }

    public void Purchase(string id)
    {
        var result = new UM_PurchaseResult { isSuccess = TestPaid, product = GetProductById(id) };
        if (TestPaid)
            result.Google_PurchaseInfo = new GooglePurchaseTemplate { SKU = id, token = "test-" + Guid.NewGuid().ToString("N") };
        OnPurchaseFlowFinishedAction(result);
    }
}
