/*
 * Item categories, None first, and a passive type with only None.
 */
namespace solrezo.Items
{
    public enum ItemType
    {
        None,
        Weapon,
        Armor,
        Artifact,
        Material,
        Recipe
    }

    public enum ItemPassiveType
    {
        None
    }
}
