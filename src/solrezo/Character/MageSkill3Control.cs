/*
 * Runs the mage's third skill as a storm: StartUsedSkill shows the ice particles and starts a
 * coroutine that hits every enemy within 8 units of the world origin once per second, five times.
 * It then hides the particles and stops the storm sound. SetMainHero must be called first, because
 * the coroutine reads skill slot 2 from that hero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using solrezo.enemy;

namespace solrezo.Character
{
	public class MageSkill3Control : MonoBehaviour
	{
		[SerializeField] GameObject iceParticle;

		[SerializeField] AudioSource stormAudio;

		private CharacterModel mainHero;
		public void SetMainHero(CharacterModel _hero)
		{
			mainHero = _hero;
		}

		public void StartUsedSkill()
		{
			iceParticle.SetActive(true);
			StartCoroutine(StormSnow());
		}

		private IEnumerator StormSnow()
		{
			// The storm sound plays only while the sound setting is on.
			if (SoundManager.GetInstance().isPlaySound)
			{
				stormAudio.Play();
			} else
			{
				stormAudio.Stop();
			}
			// Damage data is taken once from skill slot 2 before the ticks, so level changes
			// mid-storm are not seen.
			SkillModel curSkill = mainHero.skillList[2];
			HeroDataModel _skillDataModel = new HeroDataModel();
			_skillDataModel.GetDataFromSkill(curSkill, mainHero);

			for (int i = 0; i < 5; i++)
			{
				Collider2D[] cols = Physics2D.OverlapCircleAll(Vector2.zero, 8f, 1 << LayerMask.NameToLayer("Enemy"));
				for (int j = 0; j < cols.Length; j++)
				{
					if (cols[j].CompareTag("Enemy") && cols[j].gameObject.GetComponent<Enemy>() != null)
					{
						cols[j].gameObject.GetComponent<Enemy>().AttachByHero(_skillDataModel, true);
					}
				}
				yield return new WaitForSeconds(1f);
			}

			iceParticle.SetActive(false);
			stormAudio.Stop();
		}
	}
}
