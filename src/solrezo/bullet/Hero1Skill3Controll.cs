/*
 * Runs one cast of a hero skill on a fixed timeline. The skill's collider objects are enabled from
 * 0.5 s to 2.5 s. The sound plays from the start if sound is on. The sound and the whole object
 * are turned off at 7.5 s.
 */
using System.Collections;
using UnityEngine;

namespace solrezo.bullet
{
    public class Hero1Skill3Controll : HeroSkillControll
    {
        [SerializeField] private GameObject[] listCollider2dSkill;
        [SerializeField] GameObject sound;

        public void ShowListCollider2dSkill()
        {
            sound.SetActive(false);
            for (var i = 0; i < listCollider2dSkill.Length; i++)
            {
                listCollider2dSkill[i].SetActive(false);
            }

            // Everything is hidden first, so a repeated call restarts the skill from a clean
            // state.
            StartCoroutine(ShowCollider(0.5f));
        }

        private IEnumerator ShowCollider(float delayTime)
        {
            sound.SetActive(SoundManager.GetInstance().isPlaySound);
            yield return new WaitForSeconds(delayTime);
            for (var i = 0; i < listCollider2dSkill.Length; i++)
            {
                listCollider2dSkill[i].SetActive(true);
            }

            yield return new WaitForSeconds(2);
            for (var i = 0; i < listCollider2dSkill.Length; i++)
            {
                listCollider2dSkill[i].SetActive(false);
            }

            yield return new WaitForSeconds(5);
            sound.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}
