/*
 * Debug panel created lazily from a Resources prefab on first access to Instance, rendered through
 * the main camera, and able to reset cooldowns of three in-game hero skill UIs, which it finds by
 * hierarchy path and caches.
 */
using solrezo.Character;
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.Debug
{
    public class CheatPanel : MonoBehaviour
    {
    
        private static CheatPanel instance;
        private const string CheatPanelPath = "Prefabs/CheatCanvas";

        public static CheatPanel Instance
        {
            get
            {
                // Later accesses reuse the cached panel; Unity's null check also covers a
                // destroyed panel, which is then loaded from CheatPanelPath and instantiated
                // again.
                if (instance != null)
                    return instance;

                var prefab = Resources.Load<GameObject>(CheatPanelPath);
                var panel = Instantiate(prefab).GetComponent<CheatPanel>();
                instance = panel;
                return instance;
            }

            private set
            {
                instance = value;
            }
        }

        private Canvas _canvas;
        private void Awake()
        {
            _canvas = GetComponent<Canvas>();

            GameObject cameraObject = GameObject.FindGameObjectWithTag("MainCamera");
            // Without a MainCamera-tagged object or a Canvas on this object, the canvas keeps its
            // prefab settings.
            if (cameraObject == null || !_canvas)
                return;

            // Camera-space rendering at plane distance 1 on the Cover sorting layer draws the
            // panel one unit in front of the main camera.
            _canvas.renderMode = RenderMode.ScreenSpaceCamera;
            _canvas.worldCamera = cameraObject.GetComponent<Camera>();
            _canvas.sortingLayerName = "Cover";
            _canvas.sortingOrder = -5;
            _canvas.planeDistance = 1;
        }

        void Start()
        {
        
        }

        public void ResetSkills()
        {
            FindAllSKillUI();

            // Each skill is reset only if it was found, so missing skill objects are skipped.
            if (_heroSkill1)
                _heroSkill1.ResetCooldown();

            if (_heroSkill2)
                _heroSkill2.ResetCooldown();

            if (_heroSkill3)
                _heroSkill3.ResetCooldown();

        }

        public void Show()
        {
        
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        private void FindAllSKillUI()
        {
            // Searches only for fields still unset; Unity's null check also treats destroyed
            // components as unset, so they are searched for again. GameObject.Find returns active
            // objects only.
            if (!_heroSkill1)
            {
                GameObject skill1 = GameObject.Find("IngameCanvas/SkillGroup/Skill1UI");
                if (skill1)
                    _heroSkill1 = skill1.GetComponent<SkillHeroInGameUI>();
            }

            if (!_heroSkill2)
            {
                GameObject skill2 = GameObject.Find("IngameCanvas/SkillGroup/Skill2UI");
                if (skill2)
                    _heroSkill2 = skill2.GetComponent<SkillHeroInGameUI>();
            }

            if (!_heroSkill3)
            {
                GameObject skill3 = GameObject.Find("IngameCanvas/SkillGroup/Skill3UI");
                if (skill3)
                    _heroSkill3 = skill3.GetComponent<SkillHeroInGameUI>();
            }
        }


        private SkillHeroInGameUI _heroSkill1;
        private SkillHeroInGameUI _heroSkill2;
        private SkillHeroInGameUI _heroSkill3;
    }
}
