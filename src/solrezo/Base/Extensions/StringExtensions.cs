/*
 * String helpers for asset paths and dates; Replace strips every occurrence, not just a prefix or
 * suffix, so 'Assets/Resources/ui/icon.png' becomes 'ui/icon' under RemoveRedundantResourceLink.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Solrezo.Base.Extensions
{
    public static class StringExtensions
    {
        public static string RemoveRedundantResourceLink(this string str)
        {
            return str.Replace("Assets/Resources/", "").Replace(".png", "").Replace(".prefab", "");
        }

        public static string RemoveRedundantResourcePrefix(this string str)
        {
            return str.Replace("Assets/Resources/", "");
        }

        public static string AddPngTail(this string str)
        {
            return str + ".png";
        }

        public static string RemovePngTail(this string str)
        {
            return str.Replace(".png", "");
        }

        /// <summary>
        /// The string must match format exactly under the invariant culture, otherwise ParseExact
        /// throws FormatException.
        /// </summary>
        public static DateTime ToDate(this string str, string format)
        {
            return DateTime.ParseExact(str, format, CultureInfo.InvariantCulture);
        }
    }
}
