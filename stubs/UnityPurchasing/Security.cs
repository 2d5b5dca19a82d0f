// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): checks the RSA signature of Google Play receipts.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    internal class GooglePurchaseReceipt : IPurchaseReceipt
    {
        public string transactionID { get; set; }
        public string productID { get; set; }
        public DateTime purchaseDate { get; set; }
    }

    public class CrossPlatformValidator
    {
        private readonly byte[] googlePublicKey;
        private readonly string appBundleId;

        /// <summary>googlePublicKey: the DER (SubjectPublicKeyInfo) RSA key of the Google Play licence.</summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            // appleRootCert is not kept, and Validate rejects every store but Google Play. Unity
            // IAP also checks Apple receipts against that certificate.
            this.googlePublicKey = googlePublicKey;
            this.appBundleId = appBundleId;
        }

        /// <summary>
        /// Accepts only a Google Play receipt whose purchase json is signed (SHA1withRSA) by the
        /// key given and names this app's package; anything else throws IAPSecurityException.
        /// </summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject purchase;
            try
            {
                JObject wrapper = JObject.Parse(unityIAPReceipt);
                if ((string)wrapper["Store"] != GooglePlay.Name)
                {
                    throw new IAPSecurityException("Store not supported: " + wrapper["Store"]);
                }
                JObject payload = JObject.Parse((string)wrapper["Payload"]);
                string json = (string)payload["json"];
                byte[] signature = Convert.FromBase64String((string)payload["signature"]);
                using (RSA rsa = RSA.Create())
                {
                    int read;
                    rsa.ImportSubjectPublicKeyInfo(googlePublicKey, out read);
                    if (!rsa.VerifyData(Encoding.UTF8.GetBytes(json), signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1))
                    {
                        // Each failure throws IAPSecurityException itself. Unity IAP throws a
                        // subclass for each kind, such as InvalidSignatureException.
                        throw new IAPSecurityException("Invalid signature");
                    }
                }
                purchase = JObject.Parse(json);
            }
            catch (IAPSecurityException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IAPSecurityException("Invalid receipt: " + e.Message);
            }
            if (appBundleId != null && (string)purchase["packageName"] != appBundleId)
            {
                throw new IAPSecurityException("Receipt is for another app: " + purchase["packageName"]);
            }
            return new IPurchaseReceipt[]
            {
                new GooglePurchaseReceipt
                {
                    productID = (string)purchase["productId"],
                    transactionID = (string)purchase["orderId"],
                    purchaseDate = DateTimeOffset.FromUnixTimeMilliseconds((long?)purchase["purchaseTime"] ?? 0).UtcDateTime
                }
            };
        }
    }
}
