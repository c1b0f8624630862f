using UnityEngine;
using UnityEngine.Events;

// The game's payment manager: its static calls work through Google Play and report through the
// events of the PayManager in the scene.
public class PayManager : MonoBehaviour
{
    public class PayErrorEvent : UnityEvent<string>
    {
    }

    public class PaySuccessEvent : UnityEvent<string>
    {
    }

    public class UnfinishedOrderEvent : UnityEvent<string[]>
    {
    }

    public UnityEvent onInitedEvent = new UnityEvent();
    public UnityEvent onGooglePlayLicenseFailed = new UnityEvent();
    public PayErrorEvent onPayError = new PayErrorEvent();
    public PaySuccessEvent onPaySuccess = new PaySuccessEvent();
    public UnfinishedOrderEvent onUnfinishedOrderChecked = new UnfinishedOrderEvent();

    private static PayManager instance;

    private void Awake()
    {
        instance = this;
    }

    public static void Init()
    {
        GooglePlayBilling.Connect();
        instance.onInitedEvent?.Invoke();
    }

    public static void Clean()
    {
        GooglePlayBilling.Disconnect();
    }

    public static void Pay(string productId)
    {
        string error = GooglePlayBilling.Purchase(productId);
        if (error != null)
        {
            instance.onPayError?.Invoke(error);
            return;
        }
        GooglePlayBilling.Consume(productId);
        instance.onPaySuccess?.Invoke(productId);
    }

    // Finishes the orders that were paid but not consumed, as when the game closed mid-purchase.
    public static void CheckUnfinishedOrder()
    {
        string[] productIds = GooglePlayBilling.GetUnconsumedPurchases();
        foreach (string productId in productIds)
        {
            GooglePlayBilling.Consume(productId);
        }
        instance.onUnfinishedOrderChecked?.Invoke(productIds);
    }

    public static void CheckGooglePlayLicense()
    {
        if (!GooglePlayLicensing.Check())
        {
            instance.onGooglePlayLicenseFailed?.Invoke();
        }
    }
}
