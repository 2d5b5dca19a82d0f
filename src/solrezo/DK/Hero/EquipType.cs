/*
 * Two equipment kinds, Bow (0) and Sword (1).
 */
namespace Solrezo.DK.Hero
{
    public enum EquipType
    {
        Bow,
        Sword
    }
}
