/*
 * Shows the castle lineup of one main hero and four support heroes, and keeps it in sync with the
 * castle record that CastleManager holds. LoadHeroSlotOnCastle rebuilds every slot from that
 * record, and UpdateAllies writes slot changes back to it. Drag and equip calls are passed to the
 * matching HeroInCastleUI slots, and each of them ends in ReloadCP, which animates the team
 * combat-power total. Slot numbers are shared by every method here: 0 is the main hero, 1
 * leftHero1, 2 rightHero1, 3 leftHero2 and 4 rightHero2.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.Character;
using solrezo.DataManager;
using UnityEngine;
using TMPro;
using solrezo.model;

namespace solrezo.BaseController
{
	public class CastleSlotUI : SingletonClass<CastleSlotUI>
	{
		[SerializeField] private HeroInCastleUI mainHero;
		[SerializeField] private HeroInCastleUI leftHero1;
		[SerializeField] private HeroInCastleUI leftHero2;
		[SerializeField] private HeroInCastleUI rightHero1;
		[SerializeField] private HeroInCastleUI rightHero2;		
		
		[SerializeField] private GameObject heroTab;
		[SerializeField] private GameObject supportTab;

		[SerializeField] private ListAlliesUI listAlliesUI;
		[SerializeField] private ListMainHeroTabCastleUI lisHeroUI;
		/// <summary>
		/// Selection highlights indexed by slot number; SelectHeroInLineUp turns on only the entry
		/// whose index equals the chosen slot.
		/// </summary>
		[SerializeField] private GameObject[] heroSelectObjs;
		
		private CharacterModel _selectHero;
		
		/// <summary>
		/// Maps a support slot number (1 to 4) to the ally index stored for it; only slots with a
		/// stored index above 0 get an entry.
		/// </summary>
		private Dictionary<int, int> listHeroID = new Dictionary<int, int>();
		
		private CastleModel curCastleModel;
		private CastleDBModel curCastleDBModel;
		[SerializeField] private TMP_Text txtTotalCP;
		/// <summary>
		/// Starts at -1 so the first ReloadCP differs from any real sum and always starts the
		/// animation.
		/// </summary>
		private long totalCp = -1;
		
		/// <summary>
		/// Does nothing while the panel is inactive in the hierarchy or has no text target. The sum
		/// is passed to TopUserManager even when it is unchanged; only the text animation is
		/// skipped then.
		/// </summary>
		public void ReloadCP()
		{
			if (gameObject.activeInHierarchy)
			{
				if (txtTotalCP != null)
				{
				    var tempCp = mainHero.GetHeroCp() +
				                 leftHero1.GetHeroCp() +
				                 leftHero2.GetHeroCp() +
				                 rightHero1.GetHeroCp() +
				                 rightHero2.GetHeroCp();
					if (totalCp != tempCp)
					{
						if (ChangeCP != null)
						{
							// Stops a running animation first so two coroutines never write the
							// label at once.
							StopCoroutine(ChangeCP);
						}

						ChangeCP = ChangeCPText(totalCp, tempCp);
						StartCoroutine(ChangeCP);
					}

					TopUserManager.GetInstance().CheckTopCP(tempCp);
				}
			}
		}

		/// <summary>
		/// Handle to the running ChangeCPText coroutine, kept so ReloadCP can stop it.
		/// </summary>
		private IEnumerator ChangeCP;
		/// <summary>
		/// Worked example: cur -1, nextCp 500 gives step 501 / 10 = 50, so the label shows 49, 99
		/// and so on up to 499, then 549 snaps to 500, taking 11 physics ticks. totalCp is set to
		/// the target at once, so a second ReloadCP mid-animation compares against, and restarts
		/// from, that target and not the number on screen.
		/// </summary>
		IEnumerator ChangeCPText(long cur, long nextCp)
		{
			long temdMoney = cur;
			totalCp = nextCp;
			while (temdMoney != nextCp)
			{
				// The step uses the original gap (nextCp - cur), not the gap left. When integer
				// division gives 0 (gap under 10), the step is 1 toward the target.
				long step = (nextCp - cur) / 10;
				if (step == 0)
				{
					step = nextCp > cur ? 1 : -1;
				}
				temdMoney += step;
				// Snaps to the target once the value passes it in the step direction, so a
				// step that skips past nextCp still ends the loop.
				if ((step > 0 && temdMoney > nextCp) || (step < 0 && temdMoney < nextCp))
				{
					temdMoney = nextCp;
				}

				txtTotalCP.text = $"Team CP {MPHelper.FormatGameMoney(temdMoney)}";
				// Advances one step per physics tick.
				yield return new WaitForFixedUpdate();
			}

			txtTotalCP.text = $"Team CP {MPHelper.FormatGameMoney(totalCp)}";
		}

		private int selectSlot;

		public void LoadHeroSlotOnCastle()
		{
			curCastleModel = CastleManager.GetInstance().curCastleModel;
			curCastleDBModel = CastleManager.GetInstance().curCastleDBModel;
			// Castle levels are 1-based, so level 1 reads entry 0. Its slot value is how many
			// support slots are open: slot n is passed as locked when buildLevel.slot < n.
			var buildLevel = curCastleModel.listLevelUp[curCastleModel.level - 1];
			listHeroID.Clear();
			if (curCastleDBModel.leftHero1 > 0)
			{
				listHeroID[1] = curCastleDBModel.leftHero1;
			}

			if (curCastleDBModel.rightHero1 > 0)
			{
				listHeroID[2] = curCastleDBModel.rightHero1;
			}

			if (curCastleDBModel.leftHero2 > 0)
			{
				listHeroID[3] = curCastleDBModel.leftHero2;
			}

			if (curCastleDBModel.rightHero2 > 0)
			{
				listHeroID[4] = curCastleDBModel.rightHero2;
			}
			
			var newHero = GameDataManager.GetInstance().GetMainHero();
			if (newHero != null)
			{
				newHero.equip = true;
				mainHero.SetHeroData(newHero, false, curCastleDBModel);
			}
			else
			{
				mainHero.SetHeroData(null, false, curCastleDBModel);
			}

			var listCastleHeroes = CastleManager.GetInstance().GetListSupportHero();
			// The shared support-hero collection is emptied here and then refilled by slot number,
			// only for allies that resolve below.
			listCastleHeroes.Clear();
			
			if (listHeroID.ContainsKey(1))
			{
				var newCharacter = GameDataManager.GetInstance().playerData.GetAlliesHeroWithID(listHeroID[1]);
				if (newCharacter == null)
				{
					// An ally ID that no longer resolves to an owned hero is cleared from the
					// castle record, and the slot is shown empty.
					curCastleDBModel.leftHero1 = 0;
					leftHero1.SetHeroData(null, buildLevel.slot < 1, curCastleDBModel);
				}
				else
				{
					leftHero1.SetHeroData(newCharacter, buildLevel.slot < 1, curCastleDBModel);
					newCharacter.equip = true;
					listCastleHeroes[1] = newCharacter;
				}
			}
			else
			{
				leftHero1.SetHeroData(null, buildLevel.slot < 1, curCastleDBModel);
			}			
			if (listHeroID.ContainsKey(2))
			{
				var newCharacter = GameDataManager.GetInstance().playerData.GetAlliesHeroWithID(listHeroID[2]);
				if (newCharacter == null)
				{
					curCastleDBModel.rightHero1 = 0;
					rightHero1.SetHeroData(null, buildLevel.slot < 2, curCastleDBModel);
				}
				else
				{
					rightHero1.SetHeroData(newCharacter, buildLevel.slot < 2, curCastleDBModel);
					newCharacter.equip = true;
					listCastleHeroes[2] = newCharacter;
				}
			}
			else
			{
				rightHero1.SetHeroData(null, buildLevel.slot < 2, curCastleDBModel);
			}

			if (listHeroID.ContainsKey(3))
			{
				var newCharacter = GameDataManager.GetInstance().playerData.GetAlliesHeroWithID(listHeroID[3]);
				
				if (newCharacter == null)
				{
					curCastleDBModel.leftHero2 = 0;
					leftHero2.SetHeroData(null, buildLevel.slot < 3, curCastleDBModel);
				}
				else
				{
					leftHero2.SetHeroData(newCharacter, buildLevel.slot < 3, curCastleDBModel);
					if (newCharacter != null)
					{
						newCharacter.equip = true;
						listCastleHeroes[3] = newCharacter;
					}
				}
			}
			else
			{
				leftHero2.SetHeroData(null, buildLevel.slot < 3, curCastleDBModel);
			}

			if (listHeroID.ContainsKey(4))
			{
				var newCharacter = GameDataManager.GetInstance().playerData.GetAlliesHeroWithID(listHeroID[4]);
				if (newCharacter == null)
				{
					curCastleDBModel.rightHero2 = 0;
					rightHero2.SetHeroData(null, buildLevel.slot < 4, curCastleDBModel);
				}
				else
				{
					rightHero2.SetHeroData(newCharacter, buildLevel.slot < 4, curCastleDBModel);
					newCharacter.equip = true;
					listCastleHeroes[4] = newCharacter;
				}
			}
			else
			{
				rightHero2.SetHeroData(null, buildLevel.slot < 4, curCastleDBModel);
			}
			
			// Reapplies the slot chosen before the reload so the highlight and the slot widgets
			// keep their state.
			var curTab = selectSlot;
			SelectHeroInLineUp(curTab);
			ReloadCP();
		}

		/// <summary>
		/// Support heroes can go only into the four side slots and other heroes only into the main
		/// slot, so just those widgets are told a drag has started.
		/// </summary>
		public void OnSelectHero(CharacterModel _hero)
		{
			_selectHero = _hero;
			if (_hero.isSupport == true)
			{
				leftHero1.OnSelectHero();
				leftHero2.OnSelectHero();
				rightHero1.OnSelectHero();
				rightHero2.OnSelectHero();
			}
			else
			{
				mainHero.OnSelectHero();
			}
		}

		/// <summary>
		/// Passes the drop position and hero to every candidate slot. With no hero picked by
		/// OnSelectHero it returns at once.
		/// </summary>
		public void EndSelectHero(Vector2 pos)
		{
			if (_selectHero == null)
			{
				return;
			}
			if (_selectHero.isSupport == true)
			{
				leftHero1.EndSelectHero(pos, _selectHero);
				leftHero2.EndSelectHero(pos, _selectHero);
				rightHero1.EndSelectHero(pos, _selectHero);
				rightHero2.EndSelectHero(pos, _selectHero);
			}
			else
			{
				mainHero.EndSelectHero(pos, _selectHero);
			}
		}

		/// <summary>
		/// Slot numbers outside 1 to 4 leave the record unchanged, but it is still sent to
		/// UpdateCastle. The castle model's slot list is then taken from the record's heroes after
		/// the update.
		/// </summary>
		public void UpdateAllies(CharacterModel _curAllies, CharacterModel _newAllies, int slotID)
		{
			listHeroID.Remove(slotID);
			if (_newAllies != null)
			{
				listHeroID[slotID] = _newAllies.index;
				switch (slotID)
				{
					case 1:
						curCastleDBModel.leftHero1 = _newAllies.index;
						break;
					case 2:
						curCastleDBModel.rightHero1 = _newAllies.index;
						break;
					case 3:
						curCastleDBModel.leftHero2 = _newAllies.index;
						break;
					case 4:
						curCastleDBModel.rightHero2 = _newAllies.index;
						break;
				}
			}
			else
			{
				switch (slotID)
				{
					case 1:
						curCastleDBModel.leftHero1 = 0;
						break;
					case 2:
						curCastleDBModel.rightHero1 = 0;
						break;
					case 3:
						curCastleDBModel.leftHero2 = 0;
						break;
					case 4:
						curCastleDBModel.rightHero2 = 0;
						break;
				}
			}

			CastleManager.GetInstance().UpdateCastle(curCastleDBModel);
			curCastleModel.slotCastle = curCastleDBModel.heroes;
		}

		/// <summary>
		/// Slots 0 to 4 are passed to all five widgets; only slot 0 also reloads the main-hero
		/// list. Any other value just clears every highlight and stores the slot.
		/// </summary>
		public void SelectHeroInLineUp(int slot)
		{
			for (int i = 0; i < heroSelectObjs.Length; i++)
			{
				heroSelectObjs[i].SetActive(i == slot);
			}

			selectSlot = slot;
			switch (slot)
			{
				case 0:
					rightHero1.SelectHeroInLineUp(slot);
					rightHero2.SelectHeroInLineUp(slot);
					mainHero.SelectHeroInLineUp(slot);
					leftHero1.SelectHeroInLineUp(slot);
					leftHero2.SelectHeroInLineUp(slot);
					lisHeroUI.LoadListMainHero();
					break;
				case 1:
					rightHero1.SelectHeroInLineUp(slot);
					rightHero2.SelectHeroInLineUp(slot);
					mainHero.SelectHeroInLineUp(slot);
					leftHero1.SelectHeroInLineUp(slot);
					leftHero2.SelectHeroInLineUp(slot);
					break;
				case 2:
					rightHero1.SelectHeroInLineUp(slot);
					rightHero2.SelectHeroInLineUp(slot);
					mainHero.SelectHeroInLineUp(slot);
					leftHero1.SelectHeroInLineUp(slot);
					leftHero2.SelectHeroInLineUp(slot);
					break;
				case 3:
					rightHero1.SelectHeroInLineUp(slot);
					rightHero2.SelectHeroInLineUp(slot);
					mainHero.SelectHeroInLineUp(slot);
					leftHero1.SelectHeroInLineUp(slot);
					leftHero2.SelectHeroInLineUp(slot);
					break;
				case 4:
					rightHero1.SelectHeroInLineUp(slot);
					rightHero2.SelectHeroInLineUp(slot);
					mainHero.SelectHeroInLineUp(slot);
					leftHero1.SelectHeroInLineUp(slot);
					leftHero2.SelectHeroInLineUp(slot);
					break;
			}
		}

		public void EquipAllies(CharacterModel _newAllies)
		{
		}

		public void EquipMainHero(HeroUIController _heroUI)
		{
			var newHero = _heroUI.GetCurentHero();
			mainHero.SelectHero(newHero);
			ReloadCP();
		}

		/// <summary>
		/// Works as a toggle: an already equipped hero is offered to all four support slots to be
		/// unequipped, otherwise it goes into the slot stored in selectSlot. With selectSlot 0 or
		/// out of range nothing is placed, but CP is still reloaded.
		/// </summary>
		public void EquipAlliesHero(HeroSupportDetailUI _heroUI)
		{
			var newHero = _heroUI.GetCurentHero();
			if (newHero == null)
				return;

			if (newHero.equip == true)
			{
				leftHero1.UnEquipHero(newHero);
				rightHero1.UnEquipHero(newHero);
				leftHero2.UnEquipHero(newHero);
				rightHero2.UnEquipHero(newHero);
			}
			else
			{
				switch (selectSlot)
				{
					case 1:
						leftHero1.SelectHero(newHero);
						break;
					case 2:
						rightHero1.SelectHero(newHero);
						break;
					case 3:
						leftHero2.SelectHero(newHero);
						break;
					case 4:
						rightHero2.SelectHero(newHero);
						break;
				}
			}
			ReloadCP();
		}		
	}
}
