using UnityEngine;

namespace solrezo.model
{
	[SelectionBase]
	public class CastleLevelupModel
	{
		//Name of Castle
		public string name;
		//detail Description
		public string description;

		//Blood
		public float blood;

		//level castle
		public int level;

		//Armor
		public float armor;

		//Regain
		public float regain;

		//slot
		public int slot;

		private Texture2D sprite;

		//Icon src path
		public string spritePath;

		//Required Gem to Upgrade
		public int gemUpgrade;

		//required Coin to Upgrade
		public int coinUpgrade;
	}
}
