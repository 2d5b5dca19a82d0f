/*
 * Base for scene controllers: empty virtual Start and Update for subclasses to override, scene
 * changes through MainController, and app pause state passed to the IronSource agent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace solrezo.BaseController
{
	public class BaseGameController : MonoBehaviour
	{
		public virtual void Start()
		{

		}

		public virtual void Update()
		{

		}

		// Event
		public void GotoScene(string sceneName)
		{
			// Restore normal time first, so a scene left paused or sped up does not carry that
			// speed into the next scene.
			if (Time.timeScale != 1)
            {
				Time.timeScale = 1;
            }
			MainController.GetInstance().goToScecen(sceneName, true);
        }

		public void ShowPopupMoney()
        {
			MainController.GetInstance().ShowPopupMoney();
        }

		void OnApplicationPause(bool isPaused)
		{
			IronSource.Agent.onApplicationPause(isPaused);
		}

		public void ShowLeaderBoard()
        {
        }
	}
}
