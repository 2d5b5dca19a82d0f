/*
 * Sets a UI Text's content directly when anim is false; when anim is true the text is left
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.Base.Extensions
{
    public static class TextExtensions
    {
        public static void SetText(this Text text, string content,bool anim)
        {
            if (!anim)
            {
                text.text = content;
            }
        }
    }
}
