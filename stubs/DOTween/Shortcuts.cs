// Stand-in for DOTween (DG.Tweening) shortcuts: the DOxxx extension methods src calls, and DOTween Pro's DOTweenVisualManager.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, duration, true, endValue);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return Axis(target, duration, false, endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Stops the tweens of this target (setting their end values and callbacks first if complete); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return Tween.ForTarget(target, t => t.Kill(complete));
        }

        public static int DOPause(this Component target)
        {
            return Tween.ForTarget(target, t => t.paused = true);
        }

        internal static Tweener Vector(Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 to)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = get();
                return p => set(from + (to - from) * p);
            });
        }

        static Tweener Axis(Transform target, float duration, bool y, float to)
        {
            return new Tweener(target, duration, () =>
            {
                float from = y ? target.position.y : target.position.z;
                return p =>
                {
                    Vector3 v = target.position;
                    float value = from + (to - from) * p;
                    target.position = y ? new Vector3(v.x, value, v.z) : new Vector3(v.x, v.y, value);
                };
            });
        }

        internal static Tweener ColorTo(Object target, float duration, Func<Color> get, Action<Color> set, Color to, bool alphaOnly)
        {
            return new Tweener(target, duration, () =>
            {
                Color from = get();
                return p =>
                {
                    Color c = get();
                    c.a = from.a + (to.a - from.a) * p;
                    if (!alphaOnly)
                    {
                        c.r = from.r + (to.r - from.r) * p;
                        c.g = from.g + (to.g - from.g) * p;
                        c.b = from.b + (to.b - from.b) * p;
                    }
                    set(c);
                };
            });
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return ShortcutExtensions.ColorTo(target, duration, () => target.color, c => target.color = c, endValue, false);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.ColorTo(target, duration, () => target.color, c => target.color = c, new Color(0f, 0f, 0f, endValue), true);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return ShortcutExtensions.Vector(target, duration, () => target.sizeDelta, v => target.sizeDelta = v, endValue);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions.ColorTo(target, duration, () => target.color, c => target.color = c, new Color(0f, 0f, 0f, endValue), true);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return ShortcutExtensions.ColorTo(target, duration, () => target.color, c => target.color = c, new Color(0f, 0f, 0f, endValue), true);
        }
    }

    /// <summary>DOTween Pro component that drives the tween animations set up on its GameObject in the editor (none here).</summary>
    public class DOTweenVisualManager : MonoBehaviour
    {
    }
}
