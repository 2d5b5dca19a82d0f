/*
 * Describes one playable level and rolls its rewards. LevelModel holds the waves, star rewards,
 * raid payouts and drop tables; BonusRecipe and BonusMaterial are drop-table entries that are
 * copied before a roll fills in a count. Totals for blood, enemies and coins are summed from each
 * WaveModel. leveMode picks which rate field each drop uses. Rates are percentages, divided by 100
 * and compared with Random.value.
 */
using solrezo.Character;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace solrezo.model
{
	public class BonusRecipe
	{
		/// <summary>
		/// recipeRate is the Easy-mode chance in percent; recipeRateNormal and recipeRateHard are
		/// used in Normal and Hard.
		/// </summary>
		public int recipeID;
		public float recipeRate;

		public float recipeRateNormal;
		public float recipeRateHard;

		/// <summary>
		/// A roll sets numbRecipe on the copy to a value from minNumbRecipe up to maxNumbRecipe -
		/// 1.
		/// </summary>
		public int numbRecipe;
		public int maxNumbRecipe;
		public int minNumbRecipe;

		/// <summary>
		/// Copies every field, including the Normal and Hard rates, so a roll changes numbRecipe on
		/// the copy only.
		/// </summary>
		public void CopyFromOther(BonusRecipe _other)
		{
			this.recipeID = _other.recipeID;
			this.recipeRate = _other.recipeRate;
			this.numbRecipe = _other.numbRecipe;
			this.maxNumbRecipe = _other.maxNumbRecipe;
			this.minNumbRecipe = _other.minNumbRecipe;

			//easy-normal-hard
			this.recipeRateNormal = _other.recipeRateNormal;
			this.recipeRateHard = _other.recipeRateHard;
		}
	}

	public class BonusMaterial
	{
		public int materialId;
		public float materialRate;

		public float materialRateNormal;
		public float materialRateHard;

		public int numbMaterial;
		public int maxNumbMaterial;
		public int minNumbMaterial;

		/// <summary>
		/// Field-by-field copy made before a roll, so numbMaterial is set on the clone and not on
		/// the level's entry.
		/// </summary>
		public void GetdataFromOther(BonusMaterial _other)
		{
			this.materialId = _other.materialId;
			this.materialRate = _other.materialRate;

			this.materialRateNormal = _other.materialRateNormal;
			this.materialRateHard = _other.materialRateHard;

			this.numbMaterial = _other.numbMaterial;
			this.maxNumbMaterial = _other.maxNumbMaterial;
			this.minNumbMaterial = _other.minNumbMaterial;
		}
	}

	public class EnemyGoal
	{
		public int enemyID;
		//scale with zoneValue
		public float enemyZoneValue = 1f;

		//scale with money bonus
		public float moneyZoneValue = 1f;
	}

	[SelectionBase]
	public class LevelModel
	{
		public int id; //id of level - 0;1;2;3....
		public int zoneId; //level in zone;
		public LevelType Type;
		public string LevelDescription; //Mission | Title of level

		//Bonus Coin
		public int bonusCoin3Star;
		public int bonusCoin2Star;
		public int bonusCoin1Star;

		//Bonus Gem
		public int bonusGem3Star;
		public int bonusGem2Star;
		public int bonusGem1star;

		public int dailyPlay;

		//raid info
		public int raidTicket;
		public int stamina;
		public float raidTicketRate;

		//The amount of coins earned from Quick Attack
		public int minCoinRaid;
		public int maxCoinRaid;
		public int coinRaidRate;

		//The amount of gems earned from Quick Attack
		public int minGemRaid;
		public int maxGemRaid;
		public int gemRaidRate;

		public LevelMode leveMode;
		public int unlockAlliesID; //id of ally - 1 -> 13;


		public List<EnemyGoal> listEnemyGoal = new List<EnemyGoal>();

		//Bonus material for reward
		public List<BonusMaterial> listBonusMaterial = new List<BonusMaterial>();

		public List<BonusRecipe> listBonusRecipe = new List<BonusRecipe>();

		public List<WaveModel> listWaveLevel = new List<WaveModel>();

		public long totalBlood; //for testing

		//ScaleFactor by difficult level
		public float easyFactor = 1f;
		public float normalFactor = 1.5f;
		public float hardFactor = 2f;

		/// <summary>
		/// Accumulates each wave's total in a long; an empty wave list gives 0.
		/// </summary>
		public long GetTotalBlood() {
			long blood = 0;
			for (int i = 0; i < listWaveLevel.Count; i++) {
				blood += listWaveLevel[i].GetTotalBlood();
			}
			return blood;
		}

		public long GetTotalEnemy() {
			long enemys = 0;
			for (int i = 0; i < listWaveLevel.Count; i++)
			{
				enemys += listWaveLevel[i].GetTotalEnemy();
			}
			return enemys;
		}

		public long GetTotalMinCoins() {
			long coins = 0;
			for (int i = 0; i < listWaveLevel.Count; i++)
			{
				coins += listWaveLevel[i].GetTotalMincoins();
			}
			return coins;
		}

		public long GetTotalMaxCoins() {
			long coins = 0;
			for (int i = 0; i < listWaveLevel.Count; i++)
			{
				coins += listWaveLevel[i].GetTotalMaxcoins();
			}
			return coins;
		}

		public EnemyGoal GetEnemyGoal(int ememyID) {
			for (int i = 0; i < listEnemyGoal.Count; i++)
			{
				if (listEnemyGoal[i].enemyID == ememyID)
				{
					return listEnemyGoal[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Counts the listEnemy entries of each wave directly, not through WaveModel.GetTotalEnemy.
		/// </summary>
		public int GetLeveEnemyAmount()
		{
			int totalEnemy = listWaveLevel.Sum(l => l.listEnemy.Count);
			return totalEnemy;
		}

		/// <summary>
		/// Requires an index within listWaveLevel; an out-of-range index makes the list indexer
		/// throw.
		/// </summary>
		public int GetWaveEnemyAmount(int index)
		{
			return listWaveLevel[index].listEnemy.Count;
		}

		/// <summary>
		/// Indices past the last wave give false instead of throwing. A wave has a boss if any of
		/// its enemies has isBoss set.
		/// </summary>
		public bool CheckWaveHasBoss(int index)
		{
			if (index >= listWaveLevel.Count)
				return false;

			return listWaveLevel[index].listEnemy.Find(e=> e.isBoss) != null;
		}

		public float GetAllTimeTakeToSpawn()
		{
			// Sums every wave's delayTime and adds 20: three waves delayed 10 each give 50.
			float totalTime = listWaveLevel.Sum(w => w.delayTime) + 20f;
			return totalTime;
		}

		/// <summary>
		/// Only 1, 2 or 3 stars pay; any other count, including 0, gives 0.
		/// </summary>
		public int GetBonusCoins(int numbStar)
		{
			switch (numbStar)
			{
				case 1:
					return bonusCoin1Star;
				case 2:
					return bonusCoin2Star;
				case 3:
					return bonusCoin3Star;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Get random coin when raid after finish level
		/// </summary>
		/// <returns>0 meaning not get, otherwise the coin amount</returns>
		public int GetBonuRaidCoin()
		{
			//get random number;
			float randomNumb = Random.value*100f;
			// Random.value * 100 lies in [0, 100], so coinRaidRate acts as a percent: a rate of 30
			// pays on about 30% of calls.
			if (randomNumb < coinRaidRate)
			{
				// The int overload of Random.Range excludes its max: min 10 and max 20 give 10 to
				// 19, and equal bounds give min.
				return Random.Range(minCoinRaid, maxCoinRaid);
			}

			return 0;
		}

		public int GetBonusGem(int numbStar)
		{
			switch (numbStar)
			{
				case 1:
					return bonusGem1star;
				case 2:
					return bonusGem2Star;
				case 3:
					return bonusGem3Star;
				default:
					return 0;
			}
		}

		/// <summary>
		/// get random gem on quick raid if have gem
		/// </summary>
		/// <returns>0 meaning not have, on this time not get</returns>
		public int GetBonusRaidGem()
		{
			//get random number;
			float randomNumb = Random.value * 100f;
			// Same percent roll as the coin raid, made against gemRaidRate; the amount runs from
			// minGemRaid to maxGemRaid - 1.
			if (randomNumb < gemRaidRate)
			{
				return Random.Range(minGemRaid, maxGemRaid);
			}

			return 0;
		}

		public List<BonusRecipe> GetBonusRecipe()
		{
			// A null or empty table gives a new empty list, so callers never receive null.
			if (listBonusRecipe == null || listBonusRecipe.Count == 0)
			{
				return new List<BonusRecipe>();
			}

			float random = 0f;

			List<BonusRecipe> _listBonusRecipe = new List<BonusRecipe>();
			for (int i = 0; i < listBonusRecipe.Count; i++)
			{
				//check drop rate item
				random = Random.value;

				//Get rate item by level mode
				float dropRate = 0f;
				// A mode outside Easy, Normal and Hard leaves dropRate at 0.
				switch (leveMode)
				{
					case LevelMode.Easy:
						dropRate = listBonusRecipe[i].recipeRate / 100f;
						break;
					case LevelMode.Normal:
						dropRate = listBonusRecipe[i].recipeRateNormal / 100f;
						break;
					case LevelMode.Hard:
						dropRate = listBonusRecipe[i].recipeRateHard / 100f;
						break;
				}
				// Each recipe is rolled on its own: recipeRateNormal 40 in Normal mode gives a
				// dropRate of 0.4, so about 40% of rolls pass.
				if (random <= dropRate)
				{
					BonusRecipe _rec = new BonusRecipe();
					_rec.CopyFromOther(listBonusRecipe[i]);
					// The count runs from minNumbRecipe to maxNumbRecipe - 1. Unlike with
					// materials, a zero count still stays in the result.
					_rec.numbRecipe = Random.Range(_rec.minNumbRecipe, _rec.maxNumbRecipe);
					_listBonusRecipe.Add(_rec);
				}
			}

			return _listBonusRecipe;
		}

		public List<BonusMaterial> GetListBonusMaterial()
		{
			List<BonusMaterial> _listBonusMaterial = new List<BonusMaterial>();

			for (int i = 0; i < listBonusMaterial.Count; i++)
			{
				BonusMaterial _mat = listBonusMaterial[i];
				BonusMaterial _clone = new BonusMaterial();
				_clone.GetdataFromOther(_mat);
				float randomValue = Random.value;
				//Get rate item by level mode
				float dropRate = 0f;
				switch (leveMode)
				{
					case LevelMode.Easy:
						dropRate = _clone.materialRate / 100f;
						break;
					case LevelMode.Normal:
						dropRate = _clone.materialRateNormal / 100f;
						break;
					case LevelMode.Hard:
						dropRate = _clone.materialRateHard / 100f;
						break;
				}

				// The comparison is strict, so a rate of 0 never drops.
				if (randomValue < dropRate)
				{
					//get number of material
					_clone.numbMaterial = Random.Range(_clone.minNumbMaterial, _clone.maxNumbMaterial);
					if (_clone.numbMaterial > 0)
						_listBonusMaterial.Add(_clone);
				}
			}

			return _listBonusMaterial;
		}
	}
}
