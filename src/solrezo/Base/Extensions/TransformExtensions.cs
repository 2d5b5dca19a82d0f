/*
 * Destroys every child GameObject of a Transform; Object.Destroy takes effect after the current
 * update, so the children are still present while the loop enumerates them.
 */
using UnityEngine;

namespace Solrezo.Base.Extensions
{
    public static class TransformExtensions
    {
        /// <summary>
        /// 清空指定物体的所有孩子
        /// </summary>
        /// <param name="trans">要清空的物体</param>
        public static void ClearChilds(this Transform trans)
        {
            foreach (Transform t in trans)
            {
                Object.Destroy(t.gameObject);
            }
        }
    }
}
