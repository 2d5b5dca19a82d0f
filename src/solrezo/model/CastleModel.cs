using solrezo.Character;
using System.Collections.Generic;
using UnityEngine;

namespace solrezo.model
{
	[SelectionBase]
	public class CastleModel
	{
		//Name of Castle
		public string name;
		//detail Description
		public string description;
		//caslte id
		public int castleId;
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
		//Sprite Item
		private Texture2D sprite;
		//Icon src path
		public string spritePath;

		//Slot of Castle can equipt
		public string slotCastle;

		//Castle List to level up - using for UI
		public List<CastleLevelupModel> listLevelUp = new List<CastleLevelupModel>();

		public List<SkillModel> skillList = new List<SkillModel>();

		public List<CastleSkillModel> casltleSkillList = new List<CastleSkillModel>();

		public GameItemsType gameItemType;
	}
}
