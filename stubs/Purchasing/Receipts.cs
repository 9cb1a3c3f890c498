// Stand-in for Unity IAP (the app store, not rebuilt; answers unpaid): receipt JSON, subscription info, receipt types
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum Result { True, False }

    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    var token = JToken.ReadFrom(reader);
                    return reader.Read() ? null : Plain(token);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Plain(JToken token)
        {
            switch (token)
            {
                case JObject o: return o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JArray a: return a.Select(Plain).ToList();
                default: return ((JValue)token).Value;
            }
        }
    }

    public class SubscriptionManager
    {
        private readonly Product product;

        /// <summary>
        /// intro_json is ignored; Unity IAP reads introductory price details from it.
        /// </summary>
        public SubscriptionManager(Product product, string intro_json)
        {
            this.product = product;
        }

        /// <summary>
        /// Reads only the Google Play receipt layout; Unity IAP also reads App Store receipts.
        /// </summary>
        public SubscriptionInfo getSubscriptionInfo()
        {
            var receipt = (Dictionary<string, object>)MiniJson.JsonDecode(product.receipt);
            var payload = (Dictionary<string, object>)MiniJson.JsonDecode((string)receipt["Payload"]);
            var json = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload["json"]);
            var developerPayload = (Dictionary<string, object>)MiniJson.JsonDecode((string)json["developerPayload"]);
            return new SubscriptionInfo(Date(json["purchaseTime"]), Date(json["expiryTime"]), (bool)json["autoRenewing"], (bool)developerPayload["is_free_trial"]);
        }

        private static DateTime Date(object milliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds((long)milliseconds).UtcDateTime;
        }
    }

    public class SubscriptionInfo
    {
        private readonly DateTime purchaseDate;
        private readonly DateTime expireDate;
        private readonly bool autoRenewing;
        private readonly bool freeTrial;

        internal SubscriptionInfo(DateTime purchaseDate, DateTime expireDate, bool autoRenewing, bool freeTrial)
        {
            this.purchaseDate = purchaseDate;
            this.expireDate = expireDate;
            this.autoRenewing = autoRenewing;
            this.freeTrial = freeTrial;
        }

        public DateTime getPurchaseDate() => purchaseDate;
        public DateTime getExpireDate() => expireDate;
        public Result isSubscribed() => expireDate > DateTime.UtcNow ? Result.True : Result.False;
        public Result isExpired() => expireDate > DateTime.UtcNow ? Result.False : Result.True;
        public Result isCancelled() => autoRenewing ? Result.False : Result.True;
        public Result isFreeTrial() => freeTrial ? Result.True : Result.False;
    }
}

namespace UnityEngine.Purchasing.Security
{
    public enum GooglePurchaseState { Purchased }

    public class GooglePlayReceipt
    {
        /// <summary>
        /// Always Purchased here; a real receipt carries the store's state.
        /// </summary>
        public GooglePurchaseState purchaseState { get; }
    }

    public class AppleInAppPurchaseReceipt
    {
        public DateTime subscriptionExpirationDate { get; }
        public DateTime cancellationDate { get; }
        public int isFreeTrial { get; }
    }
}
