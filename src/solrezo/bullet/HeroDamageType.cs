/*
 * Hero damage type enum; Normal, value 0, is its only member.
 */
namespace solrezo.bullet
{
    public enum HeroDamageType
    {
        Normal
    }
}
