// Stand-in for the Tenjin attribution SDK (analytics service, not rebuilt): one tracker per API key, logging what the game sends.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Tenjin
{
    private static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    static Tenjin()
    {
        PlayerLoop.Resetting += instances.Clear;
    }

    public static BaseTenjin getInstance(string apiKey)
    {
        BaseTenjin tracker;
        if (!instances.TryGetValue(apiKey, out tracker))
        {
            tracker = new BaseTenjin();
            instances[apiKey] = tracker;
        }
        return tracker;
    }
}

public class BaseTenjin
{
    private static readonly List<string> sent = new List<string>();

    static BaseTenjin()
    {
        PlayerLoop.Resetting += sent.Clear;
    }

    // What every tracker sent so far: "connect", "transaction PRODUCT QUANTITY x PRICE CURRENCY".
    public static IReadOnlyList<string> Sent { get { return sent; } }

    public void Connect()
    {
        Send("connect");
    }

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
    {
        Send("transaction " + productId + " " + quantity + " x " + unitPrice.ToString(CultureInfo.InvariantCulture) + " " + currencyCode);
    }

    private void Send(string tenjinEvent)
    {
        sent.Add(tenjinEvent);
        Debug.Log("Tenjin: " + tenjinEvent);
    }
}
