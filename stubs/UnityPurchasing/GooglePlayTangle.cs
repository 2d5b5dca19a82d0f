// Stand-in for the game's generated GooglePlayTangle (Unity IAP receipt obfuscator licence data), which is missing: it holds no key, so every receipt is rejected.
namespace UnityEngine.Purchasing.Security
{
    internal static class GooglePlayTangle
    {
        /// <summary>The game's Google Play licence key is not available: no key, so CrossPlatformValidator rejects every receipt.</summary>
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
