using solrezo.Character;
using UnityEngine;

namespace solrezo.model
{
	[SelectionBase]
	public class CastleSkillModel {
		//Name of Skill
		public string name;

		//Skill Description
		public string description;

		//ID
		public int skillID;

		//castle Level Require
		public int castleLevel;

		public SkillKind Kind;

		//Damage Scale
		public float damage;

		//Sheild Scale
		public float shield;

		//Using for Skill
		public Sprite sprite;

		//using for skill UI
		public string spritePath;

		//Using for skill prefab
		public string prefabPath;
	}
}
