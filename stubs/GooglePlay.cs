// Stand-ins for Google Play billing and licensing, which can't be reached here. Billing answers every
// purchase unpaid unless a test sets Paid; licensing always refuses.
using System.Collections.Generic;

public static class GooglePlayBilling
{
    // Set only by a test's own call.
    public static bool Paid;

    private static bool connected;
    private static readonly List<string> unconsumed = new List<string>();

    public static void Connect()
    {
        connected = true;
    }

    public static void Disconnect()
    {
        connected = false;
    }

    // Returns why the purchase failed, or null when it is paid; a paid purchase stays unconsumed
    // until Consume.
    public static string Purchase(string productId)
    {
        if (!connected)
        {
            return "not connected";
        }
        if (!Paid)
        {
            return "unpaid";
        }
        unconsumed.Add(productId);
        return null;
    }

    public static string[] GetUnconsumedPurchases()
    {
        return unconsumed.ToArray();
    }

    public static void Consume(string productId)
    {
        unconsumed.Remove(productId);
    }
}

public static class GooglePlayLicensing
{
    public static bool Check()
    {
        return false;
    }
}
