/*
 * Runs the in-app shop. On Start it attaches handlers to the Unibill billing events and
 * initialises Unibill. The pay buttons start purchases by product id, and the purchase-complete
 * handler turns a finished purchase into game rewards. Coin packs add a fixed number of coins,
 * while the tutorial item ids level up the current level's tutorial turret and grant its coins.
 * The static Instance, set in Awake, lets other panels open or close the shop content without
 * holding a reference.
 */
using System.IO;
using Unibill;
using Unibill.Impl;
using UnityEngine;
using UnityEngine.UI;

public class ShopPanel : MonoBehaviour
{
    public GameObject contentGo;

    /// <summary>
    /// Assigned in Awake, so the static Open and Close calls depend on this component having awoken
    /// first. If several ShopPanels awake, the last one wins.
    /// </summary>
    public static ShopPanel Instance { get; private set; }

    private PurchasableItem[] items;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        InitUnibill();
    }

    private void InitUnibill()
    {
        // Without the inventory resource the panel is deactivated and Unibill is never
        // initialised, so no purchase events will arrive.
        if (Resources.Load("unibillInventory.json") == null)
        {
            Debug.LogError("You must define your purchasable inventory within the inventory editor!");
            gameObject.SetActive(false);
            return;
        }

        // Handlers are attached before Initialise is called, so events Unibill raises from then on
        // reach this panel.
        Unibiller.onBillerReady += onBillerReady;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
        Unibiller.onPurchaseCancelled += onCancelled;
        Unibiller.onPurchaseFailed += onFailed;
        Unibiller.onPurchaseCompleteEvent += onPurchased;
        Unibiller.onPurchaseDeferred += onDeferred;
        Unibiller.onDownloadProgressedEvent +=
            (item, progress) => { Debug.Log(item.name + " " + progress); };
        Unibiller.onDownloadFailedEvent += (arg1, arg2) => { Debug.LogError(arg2); };
        // Logs the name of each file in the completed download's folder, and also prints the
        // contents of files whose names end in txt and that are under 10000 bytes.
        Unibiller.onDownloadCompletedEventString += (obj, dir) =>
        {
            Debug.Log("Completed download: " + obj.name);
            foreach (FileInfo f in new DirectoryInfo(dir).GetFiles())
            {
                Debug.Log(f.Name);
                if (f.Name.EndsWith("txt") && f.Length < 10000)
                {
                    Debug.Log(Util.ReadAllText(f.FullName));
                }
            }
        };
        Unibiller.Initialise(null);

        items = Unibiller.AllPurchasableItems;
    }

    void onBillerReady(UnibillState state)
    {
        Debug.Log("onBillerReady:" + state);
    }
    void onTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }
    void onPurchased(PurchaseEvent e)
    {
        Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
        Debug.Log("Receipt: " + e.Receipt);
        Debug.Log(string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name,
            Unibiller.GetPurchaseCount(e.PurchasedItem)));

        // Ids 101 to 104 are coin packs worth 60000, 140000, 320000 and 450000 coins. Every id
        // from 105 to 117 grants the same tutorial reward. Any other id returns before the success
        // alert.
        switch (e.PurchasedItem.Id)
        {
            case "com.pritedex.iwanttd.item101":
                DataManager.AddCoin(60000);
                break;
            case "com.pritedex.iwanttd.item102":
                DataManager.AddCoin(140000);
                break;
            case "com.pritedex.iwanttd.item103":
                DataManager.AddCoin(320000);
                break;
            case "com.pritedex.iwanttd.item104":
                DataManager.AddCoin(450000);
                break;
            case "com.pritedex.iwanttd.item105":
            case "com.pritedex.iwanttd.item106":
            case "com.pritedex.iwanttd.item107":
            case "com.pritedex.iwanttd.item108":
            case "com.pritedex.iwanttd.item109":
            case "com.pritedex.iwanttd.item110":
            case "com.pritedex.iwanttd.item111":
            case "com.pritedex.iwanttd.item112":
            case "com.pritedex.iwanttd.item113":
            case "com.pritedex.iwanttd.item114":
            case "com.pritedex.iwanttd.item115":
            case "com.pritedex.iwanttd.item116":
            case "com.pritedex.iwanttd.item117":
                // unlock turret for tutorial buy item
                int id = TutorialBuyData.GetTurret(GameManager.GetCurrentLevel());
                int coin = TutorialBuyData.GetCoin(GameManager.GetCurrentLevel());
                DataManager.TurretLevelUp(id);
                DataManager.AddCoin(coin);
                // The fight panel may not exist outside a fight, so it is only told to close its
                // tutorial buy panel when present.
                if (FightPanel.Instance != null)
                {
                    FightPanel.Instance.OnCloseTutorialBuyPanel();
                }
                break;
            default:
                return;
        }
        
        // Reached only for the recognised ids above.
        Dialog.Instance.OpenAlert("購買成功");
    }
    void onCancelled(PurchasableItem item)
    {
        Debug.Log("Purchase cancelled: " + item.Id);
    }
    void onDeferred(PurchasableItem item)
    {
        Debug.Log("Purchase deferred blud: " + item.Id);
    }
    void onFailed(PurchasableItem item)
    {
        Debug.Log("Purchase failed: " + item.Id);
        // Unlike cancel and defer, which only log, a failure also shows an alert to the player.
        Dialog.Instance.OpenAlert("購買失敗");
    }

    /// <summary>
    /// Open and Close toggle only contentGo, so the ShopPanel component itself stays active and
    /// keeps receiving Unibill events.
    /// </summary>
    public static void Open()
    {
        Instance.contentGo.SetActive(true);
    }

    public static void Close()
    {
        Instance.contentGo.SetActive(false);
    }

    public void OnClose()
    {
        Close();
    }

    public void OnPay2Yuan()
    {
        Debug.Log("on pay 2 yuan");
        // THIS MUST MATCH / CORRESPOND TO AN INVENTORY ITEM in unibillInventory.json (which is configured in 'Window->Unibill->Edit Inventory')
        Unibiller.initiatePurchase("com.pritedex.iwanttd.item101", string.Empty);
    }

    public void OnPay4Yuan()
    {
        Debug.Log("on pay 4 yuan");
        Unibiller.initiatePurchase("com.pritedex.iwanttd.item102", string.Empty);
    }

    public void OnPay8Yuan()
    {
        Debug.Log("on pay 8 yuan");
        Unibiller.initiatePurchase("com.pritedex.iwanttd.item103", string.Empty);
    }

    public void OnPay10Yuan()
    {
        Debug.Log("on pay 10 yuan");
        Unibiller.initiatePurchase("com.pritedex.iwanttd.item104", string.Empty);
    }

    public void OnPayWatchVideo()
    {
        Debug.Log("on pay watch video");
        // Calls the SDK video method rather than Unibill, so this button starts no Unibill
        // purchase.
        SdkManager.ShowVideo();
    }
}
