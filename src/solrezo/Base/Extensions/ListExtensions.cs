/*
 * Builds a new List in the same order from each item's Clone result cast back to T; how deep the
 * copy goes depends on each item's Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Solrezo.Base.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// 克隆列表
        /// </summary>
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }
    }
}
