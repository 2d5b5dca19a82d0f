/*
 * Parses a hex colour string with or without a leading '#', so 'ff8800' and '#ff8800' both parse
 * as '#ff8800'.
 */
using UnityEngine;

namespace Solrezo.Base.Extensions
{
    public static class ColorExtensions
    {
        public static Color FromHex(string hex)
        {
            Color color;

            ColorUtility.TryParseHtmlString(string.Format("#{0}", hex.Replace("#", "")), out color);

            return color;
        }
    }
}
