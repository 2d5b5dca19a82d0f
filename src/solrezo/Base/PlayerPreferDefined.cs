/*
 * Constant string keys, each spelled the same as its constant name, so callers share one spelling.
 */
namespace Solrezo.Base
{
    public class PlayerPreferDefined
    {
        public const string SKILL_AREA = "SKILL_AREA";
        public const string HIGH_FRAME_RATE = "HIGH_FRAME_RATE";
        public const string REVICE_LOCAL_NOTIFICATION = "REVICE_LOCAL_NOTIFICATION";
    }
}
