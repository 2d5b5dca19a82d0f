using System;
using System.IO;
using System.Reflection;
using UnityStandIn;

// The engine stand-in and the game's singletons are static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts a test on a clean engine, a fresh save folder and no live game singletons.
    /// </summary>
    public static class TestWorld
    {
        public static string SaveDir { get; private set; }

        public static void Start()
        {
            Engine.Reset();
            AdsStandIn.TestAds.Reset();
            StoreStandIn.TestStore.Reset();
            ResetSingletons();
            SaveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Engine.SetPaths(Path.Combine(AppContext.BaseDirectory, "data"), SaveDir);
        }

        /// <summary>Starts a test and loads the game's data and the new player's save, as the splash does.</summary>
        public static solrezo.DataManager.GameDataManager LoadGame()
        {
            Start();
            return ReloadGame();
        }

        /// <summary>Loads the game again on the same save folder, as a restart would.</summary>
        public static solrezo.DataManager.GameDataManager ReloadGame()
        {
            ResetSingletons();
            new UnityEngine.GameObject("GameTextAssets").AddComponent<solrezo.DataManager.GameTextAssets>();
            return solrezo.DataManager.GameDataManager.GetInstance();
        }

        /// <summary>Drops the cached instances (a static field of the class's own type, SingletonClass, the store).</summary>
        public static void ResetSingletons()
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var type in typeof(solrezo.MPHelper).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters)
                    continue;
                foreach (var field in type.GetFields(statics | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !field.IsInitOnly && field.FieldType == type)
                        field.SetValue(null, null);
                }
                var baseType = type.BaseType;
                if (baseType != null && baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(SingletonClass<>))
                {
                    foreach (var field in baseType.GetFields(statics))
                        field.SetValue(null, null);
                }
            }
            solrezo.BaseController.IAPMoneyController.m_StoreController = null;
            // PackBonusManager makes its instance in its static initializer, not on first use.
            typeof(solrezo.PackBonusManager).GetField("_instance", statics).SetValue(null, Activator.CreateInstance(typeof(solrezo.PackBonusManager), true));
        }
    }
}
