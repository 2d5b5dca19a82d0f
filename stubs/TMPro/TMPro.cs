// Stand-in for TextMesh Pro (TMPro): text components that keep their state.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string __text = "";
        public virtual string text { get { return __text; } set { __text = value ?? ""; } }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
