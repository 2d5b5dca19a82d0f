/*
 * TextMeshPro rich-text tags that insert sprite index 0 from the named sprite assets into a text.
 */
namespace Solrezo.Base
{
    public class TMPAssetTextDefined
    {
        public const string COIN_ICON = "<sprite=\"icon_gold\" index=0>";
        public const string GEM_ICON = "<sprite=\"icon_gem\" index=0>";
    }
}
