/*
 * Escape-key handler kept as a lazily created singleton that survives scene loads. On Escape it
 * first tries MainController's popup and then stops during gameplay. Next it tries
 * GamePopupController's popup, and it shows the quit dialog only when nothing was closed.
 */
using solrezo.BaseController;
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace solrezo.ui
{
    public class GameUIManager : MonoBehaviour
    {
        private static GameUIManager instance;

        public bool inGamePlay = false;
        public static GameUIManager GetInstance()
        {
            // First access creates a new GameObject that carries this component and marks it
            // DontDestroyOnLoad.
            if (instance == null)
            {
                GameObject o = new GameObject();
                instance = o.AddComponent<GameUIManager>();
                DontDestroyOnLoad(o);

                o.name = "GameUIManager";
            }

            return instance;
        }

        private void Start()
        {
            // An instance placed in a scene replaces the stored instance when it starts.
            instance = this;
        }
        private void Update()
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                if (MainController.GetInstance().CloseCurrentPopup())
                {
                    return;
                }


                if (inGamePlay)
                {
                    return;
                }

                if (GamePopupController.GetInstance() == null)
                {
                    return;
                }
                
                if (GamePopupController.GetInstance().CloseCurrentPopup())
                {
                    return;
                }

                MainController.GetInstance().ShowPopupQuitGame();
            }
        }
        

    }
}
