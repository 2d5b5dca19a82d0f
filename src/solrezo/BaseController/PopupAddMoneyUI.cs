/*
 * Shows a popup that counts up reward amounts for four currencies and then hides itself.
 * SetAddMoney shows only the icons whose amount is positive, blanks all four labels and starts
 * ShowMoney. After a short delay, ShowMoney animates each positive amount in turn (coins, gems,
 * stamina, then raid tickets), waits, and deactivates the popup's GameObject.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace solrezo.BaseController {
	public class PopupAddMoneyUI : MonoBehaviour {
		#region Inspector
		[SerializeField] private GameObject coins;
		[SerializeField] private GameObject gems;
		[SerializeField] private GameObject stamina;
		[SerializeField] private GameObject raidTicket;
		[SerializeField] private TMP_Text lblCoins;
		[SerializeField] private TMP_Text lblGems;
		[SerializeField] private TMP_Text lblStamina;
		[SerializeField] private TMP_Text lblRaidTicket;
		#endregion
		public void SetAddMoney(long _coins, long _gems, long _stamina, long _raidTicket){			
			coins.SetActive(_coins > 0);
			gems.SetActive(_gems > 0);
			stamina.SetActive(_stamina > 0);
			raidTicket.SetActive(_raidTicket > 0);
			lblCoins.text = "";
			lblGems.text = "";
			lblStamina.text = "";
			lblRaidTicket.text = "";
			StartCoroutine(ShowMoney(_coins, _gems, _stamina, _raidTicket));
		}

		IEnumerator ShowMoney (long _coins, long _gems, long _stamina, long _raidTicket){
			yield return new WaitForSeconds (0.2f);

			long temdMoney;
			if (_coins > 0) {
				temdMoney = 0;
				while (temdMoney < _coins) {
					// Each step adds a tenth of the target plus one, so a count takes about ten
					// steps. For 25 the step is 3: the label shows 3, 6, … 24, then 27 clamps to
					// 25. The +1 keeps the step above zero for amounts under 10.
					temdMoney += (_coins / 10) + 1;
					if (temdMoney > _coins) {
						temdMoney = _coins;
					}
					lblCoins.text = "+" + MPHelper.FormatGameMoney (temdMoney);
					// Waits one physics step per increment, so the counting speed follows the
					// fixed timestep rather than the frame rate.
					yield return new WaitForFixedUpdate ();
				}
				lblCoins.text = "+" + MPHelper.FormatGameMoney (_coins);
			}

			if (_gems > 0) {
				temdMoney = 0;
				while (temdMoney < _gems) {
					temdMoney += (_gems / 10) + 1;
					if (temdMoney > _gems) {
						temdMoney = _gems;
					}
					lblGems.text = "+" + MPHelper.FormatGameMoney (temdMoney);
					yield return new WaitForFixedUpdate ();
				}
				lblGems.text = "+" + MPHelper.FormatGameMoney (_gems);
			}

			if (_stamina > 0) {
				temdMoney = 0;
				while (temdMoney < _stamina) {
					temdMoney += (_stamina / 10) + 1;
					if (temdMoney > _stamina) {
						temdMoney = _stamina;
					}
					lblStamina.text = "+" + MPHelper.FormatGameMoney (temdMoney);
					yield return new WaitForFixedUpdate ();
				}
				lblStamina.text = "+" + MPHelper.FormatGameMoney (_stamina);
			}

			if (_raidTicket > 0) {
				temdMoney = 0;
				while (temdMoney < _raidTicket) {
					temdMoney += (_raidTicket / 10) + 1;
					if (temdMoney > _raidTicket) {
						temdMoney = _raidTicket;
					}
					lblRaidTicket.text = "+" + MPHelper.FormatGameMoney (temdMoney);
					yield return new WaitForFixedUpdate ();
				}
				lblRaidTicket.text = "+" + MPHelper.FormatGameMoney (_raidTicket);
			}

			// Holds the final totals on screen for 1.5 seconds before the popup hides.
			yield return new WaitForSeconds (1.5f);
			gameObject.SetActive (false);
		}
	}
}
