/*
 * Swaps the home screen's background image to match the selected tab, with one serialized sprite
 * for each tab.
 */
using System;
using Solrezo.DK.UI;
using UnityEngine;
using UnityEngine.UI;

public class HomeCanvasBackground : MonoBehaviour
{
    [SerializeField] private Image _imgBG;

    [Header("Backgrounds")]
    [SerializeField] private Sprite _shopBG;
    [SerializeField] private Sprite _craftBG;
    [SerializeField] private Sprite _fightBG;
    [SerializeField] private Sprite _heroesBG;
    [SerializeField] private Sprite _castleBG;


    public void UpdateBackground(GameTabbar.Tabbar tab)
    {
        switch (tab)
        {
            case GameTabbar.Tabbar.Shop:
                _imgBG.sprite = _shopBG;
                break;
            case GameTabbar.Tabbar.Craft:
                _imgBG.sprite = _craftBG;
                break;
            case GameTabbar.Tabbar.Fight:
                _imgBG.sprite = _fightBG;
                break;
            case GameTabbar.Tabbar.Heroes:
                _imgBG.sprite = _heroesBG;
                break;
            // The Upgrade tab shows the castle sprite.
            case GameTabbar.Tabbar.Upgrade:
                _imgBG.sprite = _castleBG;
                break;
            default:
                // A tab value with no case here throws instead of keeping the current sprite.
                // Adding a tab therefore needs a matching case and sprite field.
                throw new ArgumentOutOfRangeException(nameof(tab), tab, null);
        }

    }
}
