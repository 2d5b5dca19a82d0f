/*
 * Serializable set of starting amounts, refill and extra-move costs, and in-app purchase items;
 * the item list starts empty rather than null.
 */
using System.Collections.Generic;

namespace solrezo.DataManager
{
	[System.Serializable]
	public class GameConfiguration {
		public int maxLives;
		public int timeToNextLife;
		public int livesRefillCost;
		public int initialCoins;
		public int initialDiamond;
		public int initialEnergy;
		public int initialLevel;
		public int initialViplevel;
		public int numExtraMoves;
		public int extraMovesCost;
		public int numExtraTime;
		public int extraTimeCost;
		public int defaultTileScore;
		public int rewardedAdCoins;
		public List<IapItem> iapItems = new List<IapItem>();
	}
}
