/*
 * Fires the mage's second skill as a volley of ten pooled projectiles from startSkillObj to random
 * child points of listRandomPos. Each projectile explodes on arrival and damages the enemies
 * around it. SetMainHero must run before EndUsedSkill, which reads skill slot 1 of that hero to
 * build one HeroDataModel shared by every projectile. StartUsedSkill only shows the charge object;
 * EndUsedSkill hides it and launches the volley, using the "Bullet" pool for both projectiles and
 * explosions.
 */
using System.Collections.Generic;
using UnityEngine;
using solrezo.enemy;

namespace solrezo.Character
{
	public class MageSkill2Control : MonoBehaviour
	{
		[SerializeField] GameObject listRandomPos;

		[SerializeField] GameObject startSkillObj;

		[SerializeField] GameObject bulletPrefab;

		[SerializeField] GameObject exploxePRefab;

		private CharacterModel mainHero;

		void Start ()
		{
			startSkillObj.SetActive(false);
		}

		public void SetMainHero(CharacterModel _hero)
		{
			mainHero = _hero;
		}

		public void StartUsedSkill()
		{
			startSkillObj.SetActive(true);
		}

		public void EndUsedSkill()
		{
			startSkillObj.SetActive(false);

			PathologicalGames.SpawnPool _spawmBullet = PathologicalGames.PoolManager.Pools["Bullet"];
			SkillModel curSkill = mainHero.skillList[1];
			HeroDataModel _skillDataModel = new HeroDataModel();
			_skillDataModel.GetDataFromSkill(curSkill, mainHero);

			// Holds the child indices already picked, so targets stay distinct while unpicked
			// points remain.
			List<int> listRandom = new List<int>(10);
			for (int i = 0; i < 10; ++i)
			{

				int index = -1;
				do
				{
					// The int overload of Random.Range excludes its max, so the last child is
					// never chosen; once every eligible child is taken, targets may repeat.
					index = Random.Range(0, listRandomPos.transform.childCount - 1);
				} while (listRandom.Contains(index) && listRandom.Count < listRandomPos.transform.childCount - 1);
				listRandom.Add(index);

				Transform pos = listRandomPos.transform.GetChild(index);

				// Each iteration declares its own pos and _bulletPrefab, so every completion
				// callback below acts on its own projectile and target.
				GameObject _bulletPrefab = _spawmBullet.Spawn(bulletPrefab, startSkillObj.transform.position, Quaternion.identity).gameObject;

				float distance = Vector3.Distance(_bulletPrefab.transform.position, pos.position);

				_bulletPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

				// Travel time is distance / 15, a speed of 15 units per second: a target 30 units
				// away takes 2 seconds, and the shrink to 0.8 lasts just as long.
				LeanTween.scale(_bulletPrefab, new Vector3(0.8f, 0.8f, 0.8f), distance / 15f).setOnComplete(()=> {
				});

				Vector3 diff = pos.position - _bulletPrefab.transform.position;
				diff.Normalize();
				// Subtracting 90 degrees turns the object's local up axis, rather than its right
				// axis, toward the target.
				float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
				_bulletPrefab.transform.rotation = Quaternion.Euler(0f, 0f, rot_z - 90);

				LeanTween.move(_bulletPrefab, pos.position, distance / 15f).setOnComplete(() =>
				{
					GameObject exploreOBj = _spawmBullet.Spawn(exploxePRefab, pos.position, Quaternion.identity).gameObject;
					_spawmBullet.Despawn(_bulletPrefab.transform);

					SoundManager.GetInstance().PlaySound("IceExplosion", 1f);

					// The layer mask keeps only colliders on the Enemy layer; the tag and
					// component check below narrows them further before damage.
					Collider2D[] cols = Physics2D.OverlapCircleAll(pos.position, _skillDataModel.atkRange, 1 << LayerMask.NameToLayer("Enemy"));
					for (int j = 0; j < cols.Length; j++)
					{
						if (cols[j].CompareTag("Enemy") && cols[j].gameObject.GetComponent<Enemy>() != null)
						{
							cols[j].gameObject.GetComponent<Enemy>().AttachByHero(_skillDataModel, true);
						}
					}

					// The explosion grows for 2 seconds and then goes back to the same pool it
					// came from.
					LeanTween.scale(exploreOBj, new Vector3(1.2f, 1.2f, 1.2f), 2f).setOnComplete(() =>
					{
						_spawmBullet.Despawn(exploreOBj.transform);
					});
				});
			}

			listRandom.Clear();
			listRandom = null;
		}
	}
}
