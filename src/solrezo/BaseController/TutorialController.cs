/*
 * Runs a two-step in-game tutorial. Three seconds after start, it opens the popup and shows the
 * current step. The game is paused in Idle while a step is shown. FinishStep resumes play and
 * schedules the next step ten seconds later.
 */
using System.Collections;
using solrezo.BaseController;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
	public class TutorialController : MonoBehaviour
	{
		private void Start()
		{
			base.StartCoroutine(this.ShowStepGame(3f));
		}

		private IEnumerator ShowStepGame(float delayTime)
		{
			yield return new WaitForSeconds(delayTime);
			this.popupTutorial.SetActive(true);
			this.stepsObj[this.step].SetActive(true);
			this._gamePlayController.gameStatus = GameStatus.Idle;
			yield break;
		}

		/// <summary>
		/// Sets step to the finished step plus one, e.g. FinishStep(0) schedules step 1 and
		/// FinishStep(1) schedules nothing, so only steps 0 and 1 ever appear.
		/// </summary>
		public void FinishStep(int _step)
		{
			this.step = _step;
			int num = this.step + 1;
			this.step = num;
			this._gamePlayController.gameStatus = GameStatus.Play;
			if (num < 2)
			{
				base.StartCoroutine(this.ShowStepGame(10f));
			}
		}

		[SerializeField]
		private Toggle _autoAttack;

		[SerializeField]
		private Toggle _autoSkill;

		[SerializeField]
		private GamePlayController _gamePlayController;

		[SerializeField]
		private GameObject[] stepsObj;

		[SerializeField]
		private GameObject popupTutorial;

		private int step;
	}
}
