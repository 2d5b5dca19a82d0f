/*
 * Builds the Splash scene in code and returns the pieces Program drives. It makes a canvas with a
 * start button and loading text, four prefabs (CoverScene, MainController, PrefabsInGame,
 * GameTextAssets), and a hero object carrying a HeroWeaponManager. It also adds a SplashController
 * whose private fields are filled by reflection. Program calls Build once, before any frame runs,
 * and then reads the returned button and loading text while it steps frames.
 */
using System.Reflection;
using solrezo;
using solrezo.BaseController;
using solrezo.DataManager;
using Solrezo.DK.Hero;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>The Splash scene as the engine loads it: its roots and the prefabs it hands SplashController.</summary>
    public static class SplashScene
    {
        /// <summary>Builds the scene, wired as its scene file wires it; returns the start button and the loading text.</summary>
        public static Button Build(out TMP_Text loading)
        {
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            Button start = Child(canvas, "BtnStart").AddComponent<Button>();
            GameObject text = Child(canvas, "TxtLoading");
            loading = text.AddComponent<TextMeshProUGUI>();
            text.AddComponent<CanvasGroup>();

            // The cover prefab is made before MainController so that it can be stored in
            // MainController's coverScenePopupPRefabs field.
            GameObject cover = Engine.NewPrefab("CoverScene");
            cover.AddComponent<Canvas>();
            cover.AddComponent<Animator>();
            cover.AddComponent<CoverSceneController>();
            GameObject main = Engine.NewPrefab("MainController");
            main.AddComponent<Canvas>();
            main.AddComponent<IAPMoneyController>();
            main.AddComponent<MainController>().coverScenePopupPRefabs = cover;
            GameObject prefabs = Engine.NewPrefab("PrefabsInGame");
            prefabs.AddComponent<GamePrefabsManager>();
            GameObject texts = Engine.NewPrefab("GameTextAssets");
            texts.AddComponent<GameTextAssets>();

            GameObject hero = new GameObject("Hero");
            hero.AddComponent<SkeletonAnimation>();
            HeroWeaponManager weapons = hero.AddComponent<HeroWeaponManager>();

            // SplashController is created after every object it refers to, so each Set call below
            // has a finished object to store.
            SplashController splash = new GameObject("SplashController").AddComponent<SplashController>();
            Set(splash, "_btnStart", start);
            Set(splash, "_txtLoading", loading);
            Set(splash, "mainController", main);
            Set(splash, "gamePrefabs", prefabs);
            Set(splash, "gameTextAssets", texts);
            Set(splash, "heroWeaponManager", weapons);
            // This listener is what lets Program's start.onClick.Invoke() reach
            // OnButtonStartClick.
            start.onClick.AddListener(splash.OnButtonStartClick);
            return start;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            // Passing false for worldPositionStays keeps the child's local position, rotation and
            // scale unchanged under the canvas.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        private static void Set(Object target, string field, object value)
        {
            // GetField only finds non-public instance fields declared on the runtime type. A
            // misspelt or renamed field gives null, and SetValue then throws a
            // NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
