using System;
using System.IO;
using solrezo;
using solrezo.DataManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Does the engine's part for the first scene: builds the Splash scene's roots and the prefabs it
    /// hands SplashController, runs frames until the splash has loaded, presses Start when it can,
    /// and prints what happened. Usage: Host [save-folder] (default ./save).
    /// </summary>
    public static class Program
    {
        private static TMP_Text loading;
        private static string lastText;
        private static int scenesSeen;
        private static readonly Type[] Watched = { typeof(GameTextAssets), typeof(GamePrefabsManager), typeof(MainController), typeof(CoverSceneController) };
        private static int watchedSeen;

        public static int Main(string[] args)
        {
            string saveDir = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
            bool existed = File.Exists(Path.Combine(saveDir, "gamedata2.sqlite"));
            Engine.Reset("Splash");
            Engine.SetPaths(Path.Combine(AppContext.BaseDirectory, "data"), saveDir);
            Console.WriteLine("Save folder: " + saveDir + (existed ? " (existing save)" : " (empty: a new save)"));

            Button start = SplashScene.Build(out loading);
            Console.WriteLine("Scene Splash: SplashController, start button, loading text, hero weapon; prefabs MainController, GamePrefabsManager, GameTextAssets");

            // The splash has loaded when it enables Start (its Start disables it) or sends the player on.
            if (!Run(() => Time.frameCount > 0 && (start.interactable || Engine.SceneHistory.Count > 0), 3000))
            {
                return Fail("the splash did not finish loading");
            }
            if (Engine.SceneHistory.Count == 0)
            {
                Say("Start button is interactable: pressing Start");
                start.onClick.Invoke();
            }
            if (!Run(() => Engine.LoadedSceneName != "Splash", 600))
            {
                return Fail("no scene was loaded");
            }
            // The cover stays up 1.5 s after the load and then hides.
            Run(() => false, 75);

            PlayerDataModel player = GameDataManager.GetInstance().playerData._playerdata;
            Console.WriteLine("Scene requested at the end: " + Engine.SceneHistory[Engine.SceneHistory.Count - 1] + " (loaded: " + Engine.LoadedSceneName + ")");
            Console.WriteLine("Player: coins " + player.money + ", gems " + player.diamond + ", stamina " + player.stamina
                + " (tutorial step " + player.Tutorial + ", login day " + player.loginDay + ")");
            Engine.Quit();
            foreach (Exception e in Engine.Exceptions)
            {
                Console.WriteLine("Exception: " + e);
            }
            return Engine.Exceptions.Count == 0 ? 0 : 1;
        }

        /// <summary>Runs frames until the condition holds, printing the loading text, the objects the splash makes (in
        /// the order it makes them) and the scene requests as they come.</summary>
        private static bool Run(Func<bool> until, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (until())
                {
                    return true;
                }
                Engine.Frame();
                if (loading && loading.text != lastText)
                {
                    lastText = loading.text;
                    Say("Loading text: \"" + lastText + "\"");
                }
                for (; watchedSeen < Watched.Length && Object.FindObjectOfType(Watched[watchedSeen]); watchedSeen++)
                {
                    Say(Watched[watchedSeen].Name + " instantiated");
                }
                for (; scenesSeen < Engine.SceneHistory.Count; scenesSeen++)
                {
                    Say("Scene requested: " + Engine.SceneHistory[scenesSeen]);
                }
            }
            return until();
        }

        private static void Say(string line)
        {
            Console.WriteLine(Time.unscaledTime.ToString("0.00") + "s " + line);
        }

        private static int Fail(string why)
        {
            Console.WriteLine("Failed: " + why);
            foreach (string error in Engine.Errors)
            {
                Console.WriteLine(error);
            }
            return 1;
        }
    }
}
