// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): HorizontalScrollSnap as page state.
namespace UnityEngine.UI.Extensions
{
    /// <summary>A horizontal scroll view that snaps to pages, one page a child of the ScrollRect content (or of this object).</summary>
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int CurrentPage { get; private set; }

        /// <summary>Counts the pages again after children were added or removed, staying on the page if it still exists.</summary>
        public void ReloadScroll()
        {
            ScrollToPage(CurrentPage);
        }

        public void ScrollToPage(int page)
        {
            ScrollRect scroll = GetComponent<ScrollRect>();
            Transform content = scroll != null && scroll.content != null ? scroll.content : transform;
            CurrentPage = Mathf.Clamp(page, 0, Mathf.Max(0, content.childCount - 1));
        }
    }
}
