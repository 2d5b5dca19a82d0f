/*
 * Fills a recipe detail panel from a CraftModel: the icon, the name and description, the type of
 * the item the recipe produces, and a background, border and label styled by rarity. The recipe's
 * gameItemType is the index into the rarity color strings, the rarity names, and the background
 * and border sprite lists.
 */
using UnityEngine;
using UnityEngine.UI;
using solrezo.DataManager;
using solrezo.Items;
using TMPro;
namespace solrezo.UI
{
public class RecipeDetailUI : MonoBehaviour
{
    [SerializeField]
    private Image imgCenter;
    [SerializeField]
    private Image imgBoder;
    [SerializeField]
    private Image imgItems;

    [SerializeField]
    private TextMeshProUGUI lblItemName;
    [SerializeField]
    private TextMeshProUGUI lblItemDes;
    [SerializeField]
    private TextMeshProUGUI lblHeroType;
    [SerializeField]
    private TMP_Text _txtRarity;

    public void SetRecipeDetail(CraftModel curRecipe)
    {
        this.imgItems.sprite = GamePrefabsManager.GetInstance().GetImageRecipe(curRecipe);
        this.lblItemName.text = curRecipe.name;
        this.lblItemDes.text = curRecipe.description;



        // The type label comes from the crafted item, looked up by itemID, and not from the recipe
        // itself.
        ItemModel curItem = GameDataManager.GetInstance().GetItemWithId(curRecipe.itemID);
        this.lblHeroType.text = curItem.itemType.ToString();



        int indexItemBoderColor = (int)curRecipe.gameItemType;
        Color _color = new Color();
        // The parsed rarity color tints only the rarity label. The background and border are
        // tinted white.
        ColorUtility.TryParseHtmlString(GameConstant.colorItemBoder[indexItemBoderColor],out _color);


        // The background and border images are optional, so each one is set only when assigned.
        if (imgCenter != null)
        {
            this.imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)curRecipe.gameItemType];
            this.imgCenter.color = Color.white;
        }

        if (imgBoder != null)
        {
            this.imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)curRecipe.gameItemType];
            this.imgBoder.color = Color.white;
        }

        
        _txtRarity.text = string.Format("{0} ITEM",GameConstant.RarityText[indexItemBoderColor].ToUpper());
        _txtRarity.color = _color;


    }
}
}
