/*
 * Shows a hero's name and level and keeps the level current. SetHeroData fills the labels and
 * records the level; Update checks the hero each frame and rewrites the level label only when the
 * level has changed.
 */
using UnityEngine;
using TMPro;
using solrezo.DataManager;
using UnityEngine.UI;
using solrezo.Character;

namespace solrezo.ui
{
    public class SmallHeroUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text lblName;
        [SerializeField] private TMP_Text lblLevel;
        [SerializeField] private Image imgHero;

        CharacterModel curHero;
        int curLevel;
        public void SetHeroData(CharacterModel _hero)
        {
            // A null hero leaves the previous hero and labels in place.
            if (_hero == null)
            {
                return;
            }
            curHero = _hero;
            if (lblLevel != null)
            {
                lblLevel.text = string.Format("Level {0}", curHero.level);
            }
            if (lblName != null)
            {
                lblName.text = string.Format("{0}", curHero.name);
            }
            // Snapshot that Update compares against, so the label is not rebuilt every frame.
            curLevel = curHero.level;   
        }

        // Update is called once per frame
        void Update()
        {
            if (curHero != null && curLevel != curHero.level)
            {
                curLevel = curHero.level;
                if (lblLevel != null)
                {
                    lblLevel.text = string.Format("Level {0}", curHero.level);
                }
            }
        }
    }
}
