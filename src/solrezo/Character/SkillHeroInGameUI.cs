/*
 * Drives one in-game skill button. SetSkillData decides from the hero's evolution and level
 * whether the skill is locked, passive or usable, and sets the icon, borders and materials to
 * match. Manual taps go through UsedSkill and automatic casts through AutoUsedSkill; both forward
 * to SkillIngameController by slot and hero charID. readyToUsed, isUsedSkill and _isPassive gate
 * every use. Cooldown coroutines drain imgBgFill from 1 to 0 before clearing isUsedSkill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using solrezo.BaseController;


namespace solrezo.Character
{
	public class SkillHeroInGameUI : MonoBehaviour
	{

		[SerializeField] Image imgSkill;

		[SerializeField] Text lblLevel;

		[SerializeField] Image imgBgFill;

		[SerializeField] Image _imgActiveBorder;

		[SerializeField] Image _imgPassiveBorder;

		[SerializeField] Material _matNotLearn;

		[SerializeField] GameObject _autoCaseEffect;

		[SerializeField] SkillIngameController _skillInGameController;

		/// <summary>
		/// Handle of the running cooldown countdown, kept so that a new cooldown can stop the old
		/// one and only one of them drives the fill at a time.
		/// </summary>
		IEnumerator counterTimeReset;

		bool readyToUsed = false;

		bool isUsedSkill = false;

		SkillModel curSkill;

		CharacterModel curHero;

		public int skillID;

		bool _isPassive = false;

		private void OnDestroy() {
			if (skillID == 1)
				_skillInGameController.UsedSkill1 -= OneUsedSkill1;
		}

		public void SetSkillData(SkillModel skill, CharacterModel hero)
		{
			// Subscribes before the null check, so slot 1 listens to UsedSkill1 even when no skill
			// is given; OnDestroy removes the handler.
			if (skillID == 1)
				_skillInGameController.UsedSkill1 += OneUsedSkill1;

			curSkill =  skill;

			curHero = hero;

			if (curSkill == null)
				return;

			if (!string.IsNullOrEmpty(curSkill.spritePath))
			{
				Sprite imgIcon = MPHelper.LoadSkillImage(curSkill.spritePath);
				if (imgIcon)
				{
					imgSkill.sprite = imgIcon;
				}
			}

			_isPassive = skill.Kind == SkillKind.Passive;

			lblLevel.text = "lv " + curSkill.level.ToString();
			// A skill is locked while the hero's evolution or level is below the skill's
			// requirement. Locked skills get the not-learned material, and readyToUsed is left
			// unchanged here.
			if (hero.evolutionLevel < curSkill.characterEvolution)
			{
				_imgActiveBorder.enabled = !_isPassive;
				_imgPassiveBorder.enabled = _isPassive;

				imgSkill.material = _matNotLearn;
				_imgActiveBorder.material = _matNotLearn;

				_autoCaseEffect.SetActive(false);
			}
			else
			{
				if (hero.level < curSkill.characterLevel)
				{
					_imgActiveBorder.enabled = !_isPassive;
					_imgPassiveBorder.enabled = _isPassive;
					imgSkill.material = _matNotLearn;
					_imgActiveBorder.material = _matNotLearn;
					_autoCaseEffect.SetActive(false);
				}
				else
				{
					if (_isPassive)
					{
						_imgActiveBorder.enabled = false;
						_imgPassiveBorder.enabled = true;
						imgSkill.material = null;
						_imgActiveBorder.material = null;
						readyToUsed = false;

						_autoCaseEffect.SetActive(true);
					}
					else
					{
						_autoCaseEffect.SetActive(false);

						_imgActiveBorder.enabled = true;
						_imgPassiveBorder.enabled = false;
						imgSkill.material = null;
						_imgActiveBorder.material = null;
						readyToUsed = true;

						// A newly usable active skill starts out blocked: isUsedSkill stays true
						// until the fixed 5-second CounterMandSkillStart finishes.
						isUsedSkill = true;

						StartCoroutine(CounterMandSkillStart());
					}
					
				}

			}
		}

		public bool AutoUsedSkill(GameObject enemy)
		{
			// Returns true only when a skill was actually cast. A skill that is not ready, is
			// cooling down or is passive gives false, and so does an unknown slot.
			if (!readyToUsed || isUsedSkill || _isPassive)
				return false;

			switch (skillID)
			{
				case 1:
					
					if (curHero.charID == 3)
					{
						_skillInGameController.AutoUsedSkill1Hero3(enemy);
					} else
					{
						_skillInGameController.AutoUsedSkill1(enemy);
					}

					isUsedSkill = true;

					if (counterTimeReset != null)
					{
						StopCoroutine(counterTimeReset);
					}

					counterTimeReset = CounterMandSkill();
					StartCoroutine(counterTimeReset);
					break;
				case 2:
					
					_skillInGameController.AutoUsedSkill2(enemy);

					isUsedSkill = true;

					if (counterTimeReset != null)
					{
						StopCoroutine(counterTimeReset);
					}

					counterTimeReset = CounterMandSkill();
					StartCoroutine(counterTimeReset);
					break;
				case 3:
					
					_skillInGameController.AutoUsedSkill3(enemy, curHero, this);
					
					isUsedSkill = true;

					if (counterTimeReset != null)
					{
						StopCoroutine(counterTimeReset);
					}

					counterTimeReset = CounterMandSkill();
					StartCoroutine(counterTimeReset);
					break;
				default:
					Debug.LogError("out of skill index");
					return false;
			}

			return true;
		}

		/// <summary>
		/// The skillID parameter shadows the field, so the switch follows the caller's slot number,
		/// not this button's.
		/// </summary>
		public void UsedSkill(int skillID)
		{
			if (!readyToUsed || isUsedSkill || _isPassive)
				return;

			switch (skillID)
			{
				case 1:

					if (curHero.charID == 2)
					{
						_skillInGameController.UseSkill1Action();
						isUsedSkill = true;
						if (counterTimeReset != null)
						{
							StopCoroutine(counterTimeReset);
						}

						counterTimeReset = CounterMandSkill();
						StartCoroutine(counterTimeReset);
					} else
					{
						// These two branches start no cooldown here; for slot 1 it can be started
						// by OneUsedSkill1 if the controller raises UsedSkill1.
						if (curHero.charID == 3)
						{
							_skillInGameController.UseSkill1Action();
						} else
						{
							// Slows game time to a fifth. WaitForSeconds runs on scaled time, so
							// any running countdown slows by the same factor.
							GamePlayController.GetInstance().SetTimeScale(0.2f);
							_skillInGameController.UsedLineSkill();
						}
					}
					
					break;
				case 2:
					
					_skillInGameController.UseSkill2Action();
					isUsedSkill = true;

					if (counterTimeReset != null)
					{
						StopCoroutine(counterTimeReset);
					}

					counterTimeReset = CounterMandSkill();
					StartCoroutine(counterTimeReset);
					break;
				case 3:

					if (curHero.charID == 1)
					{
						// Hands this component to the controller and starts no cooldown here;
						// CoundownSkill is the public entry that starts one.
						GamePlayController.GetInstance().SetTimeScale(0.2f);
						_skillInGameController.UsedSkillAoe(curHero, this);
					} else
					{
						_skillInGameController.UseSkill3Action();

						isUsedSkill = true;

						if (counterTimeReset != null)
						{
							StopCoroutine(counterTimeReset);
						}

						counterTimeReset = CounterMandSkill();
						StartCoroutine(counterTimeReset);
					}
					
					break;
				default:
					Debug.LogError("out of skill index");
					break;
			}
		}

		public void CoundownSkill()
		{
			isUsedSkill = true;

			if (counterTimeReset != null)
			{
				StopCoroutine(counterTimeReset);
			}

			counterTimeReset = CounterMandSkill();
			StartCoroutine(counterTimeReset);
		}

		public void ResetCooldown()
		{
			// Stops every coroutine on this component, including the initial 5-second lockout, and
			// clears the fill, so an unlocked active skill can be used at once.
			StopAllCoroutines();
			imgBgFill.fillAmount = 0f;
			isUsedSkill = false;
		}

		IEnumerator CounterMandSkillStart()
		{
			float counterTime = 5f;

			float cooldown = counterTime;

			imgBgFill.fillAmount = 1f;
			while (counterTime > 0f)
			{
				imgBgFill.fillAmount = (counterTime / cooldown);
				counterTime -= 0.1f;
				yield return new WaitForSeconds(0.1f);
			}

			imgBgFill.fillAmount = 0f;
			isUsedSkill = false;
		}

		IEnumerator CounterMandSkill()
		{
			// The cooldown shrinks by lvUpCoolDown for each level above 1: coolDown 10,
			// lvUpCoolDown 2 and level 3 give 10 - 2*2 = 6 seconds. A negative result becomes 0.2
			// seconds.
			float counterTime = curSkill.coolDown - (curSkill.level - 1) * curSkill.lvUpCoolDown;

			if (counterTime < 0f)
				counterTime = 0.2f;

			float cooldown = counterTime;

			imgBgFill.fillAmount = 1f;
			// The fill drops by 0.1 / cooldown every 0.1 seconds, so 6 seconds take about 60
			// waits. A result of exactly 0 skips the loop and clears isUsedSkill at once.
			while (counterTime > 0f)
			{
				imgBgFill.fillAmount = (counterTime / cooldown);
				counterTime -= 0.1f;
				yield return new WaitForSeconds(0.1f);
			}

			imgBgFill.fillAmount = 0f;
			isUsedSkill = false;
		}

		void OneUsedSkill1(Vector2 direction)
		{
			// Handler for the controller's UsedSkill1 event; the direction is ignored, and only
			// the cooldown is restarted.
			isUsedSkill = true;

			if (counterTimeReset != null)
			{
				StopCoroutine(counterTimeReset);
			}

			counterTimeReset = CounterMandSkill();
			StartCoroutine(counterTimeReset);
		}
	}
}
