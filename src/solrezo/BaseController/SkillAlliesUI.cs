/*
 * Shows and upgrades the first skill of an ally hero. SetSkillDetail stores the hero, loads
 * skillList[0] into the labels, and sets the button state and prices. UpgradeSkill charges, raises
 * the level, saves, redraws through SetSkillDetail, and copies the level into the ally database
 * entry. Prices scale with the current level.
 */
using System.Collections.Generic;
using solrezo.Character;
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.UI;
namespace solrezo.BaseController
{
	public class SkillAlliesUI : MonoBehaviour
	{
		[SerializeField]
		private Text lblName;

		[SerializeField]
		private Text lblDes;

		[SerializeField]
		private Text lblLevel;

		[SerializeField]
		private Image imgSkill;

		[SerializeField]
		private GameObject upgradeObj;

		[SerializeField]
		private Button btnUpgrade;

		[SerializeField]
		private GameObject goldUpgrade;

		[SerializeField]
		private GameObject gemUpgrade;

		private SkillModel curSkill;

		private CharacterModel curHero;

		public void SetSkillDetail(CharacterModel _hero)
		{
			curHero = _hero;
			// Returns early with curSkill cleared, so a later UpgradeSkill does nothing for this
			// hero.
			if (_hero.skillList.Count <= 0)
			{
				curSkill = null;
				return;
			}
			curSkill = _hero.skillList[0];
			if (lblName != null)
			{
				lblName.text = curSkill.name;
			}
			if (lblDes != null)
			{
				lblDes.text = curSkill.description;
			}
			if (lblLevel != null)
			{
				lblLevel.text = "lv " + curSkill.level;
			}
			// At or above maxLevel the button is disabled and relabelled; otherwise it is
			// restored, so an earlier Max state does not stick.
			if (curSkill.level >= curSkill.maxLevel)
			{
				btnUpgrade.interactable = false;
				btnUpgrade.GetComponentInChildren<Text>().text = "Max";
			}
			else
			{
				btnUpgrade.interactable = true;
				btnUpgrade.GetComponentInChildren<Text>().text = "Upgrade";
			}
			// A cost row shows only if its base price is positive, and the text is still set on a
			// hidden row. The price is base times level, so 200 gold at level 3 shows 600.
			goldUpgrade.SetActive(curSkill.goldUpgrade > 0);
			goldUpgrade.GetComponentInChildren<Text>(true).text = MPHelper.FormatGameMoney(curSkill.goldUpgrade * curSkill.level);
			gemUpgrade.SetActive(curSkill.gemUpgrade > 0);
			gemUpgrade.GetComponentInChildren<Text>(true).text = MPHelper.FormatGameMoney(curSkill.gemUpgrade * curSkill.level);
		}

		public void UpgradeSkill()
		{
			if (curSkill == null)
			{
				return;
			}
			PlayerDataModel playerdata = GameDataManager.GetInstance().playerData._playerdata;
			// Both costs are checked before either is deducted, so a gem shortage leaves gold
			// untouched.
			if (playerdata.money < curSkill.goldUpgrade * curSkill.level)
			{
				MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to upgrade");
				return;
			}
			if (playerdata.diamond < curSkill.gemUpgrade * curSkill.level)
			{
				MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to upgrade");
				return;
			}
			playerdata.DecreaseMoney(curSkill.goldUpgrade * curSkill.level, Solrezo.DK.UI.CurrencyDestination.UpgradingAlly);
			playerdata.DecreaseDiamond(curSkill.gemUpgrade * curSkill.level, Solrezo.DK.UI.CurrencyDestination.UpgradingAlly);
			// The level rises only after both deductions and is saved before the redraw, so the
			// prices shown next use the new level.
			curSkill.level++;
			PlayerManager.GetInstance().SavePlayerData();
			SetSkillDetail(curHero);
			Dictionary<int, AllyHeroesDBModel> listAlliesHeroes = GameDataManager.GetInstance().playerData.listAllyHeroesDB;
			// Only heroes with an entry in listAllyHeroesDB, keyed by hero index, get the new
			// level stored there as a string.
			if (listAlliesHeroes.ContainsKey(curHero.index))
			{
				AllyHeroesDBModel allyHeroesDBModel = listAlliesHeroes[curHero.index];
				allyHeroesDBModel.skillLevel = curSkill.level.ToString();
				PlayerManager.GetInstance().SaveAllyHeroes(allyHeroesDBModel);
			}
		}

		public void UpgradeLevel()
		{
			if (curHero.evolutionLevel > 0 && curHero.evolutionList != null)
			{
				_ = curHero.evolutionList.Count;
			}
		}
	}
}
