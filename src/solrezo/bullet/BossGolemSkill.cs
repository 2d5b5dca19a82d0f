/*
 * Plays the golem boss's laser-eye attack against the castle as a timed sequence.
 * GolemUsedSkillLazerEyes hides every beam part, cancels any sequence still running and starts
 * UsedSkill, keeping the enumerator in _usedSkill so StopUsedSkillLazeEyes can cancel it later.
 * UsedSkill lights the eye flares, then draws each beam from its flare to a point just above the
 * castle, and deactivates the whole object three seconds later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace solrezo.bullet
{
    public class BossGolemSkill : MonoBehaviour
    {
        /// <summary>
        /// Eye flare objects. fireBeam[i] starts at startBeam[i], so this array needs at least as
        /// many entries as fireBeam.
        /// </summary>
        [SerializeField] private GameObject[] startBeam;

        [SerializeField] private LineRenderer[] fireBeam;
        [SerializeField] private GameObject fireBeamImpact;
        private BaseController.CastleIngameController _castle;
       private System.Collections.IEnumerator _usedSkill;
        public void StopUsedSkillLazeEyes()
        {
            for (var i = 0; i < startBeam.Length; i++)
            {
                startBeam[i].SetActive(false);
            }

            for (var i = 0; i < fireBeam.Length; i++)
            {
                fireBeam[i].gameObject.SetActive(false);
            }

            fireBeamImpact.SetActive(false);
            if (_usedSkill != null)
            {
                StopCoroutine(_usedSkill);
            }
        }

        public void GolemUsedSkillLazerEyes()
        {
            // The castle is fetched here because UsedSkill reads it to find the beam target.
            _castle = BaseController.CastleIngameController.GetInstance();
            for (var i = 0; i < startBeam.Length; i++)
            {
                startBeam[i].SetActive(false);
            }

            for (var i = 0; i < fireBeam.Length; i++)
            {
                fireBeam[i].gameObject.SetActive(false);
            }

            fireBeamImpact.SetActive(false);
            if (_usedSkill != null)
            {
                StopCoroutine(_usedSkill);
            }

            _usedSkill = UsedSkill();
            StartCoroutine(_usedSkill);
        }

        System.Collections.IEnumerator UsedSkill()
        {
            yield return  new WaitForSeconds(0);
            for (var i = 0; i < startBeam.Length; i++)
            {
                startBeam[i].SetActive(true);
            }

            yield return  new WaitForSeconds(0.1f);
            // The target is taken once, 1 unit above the castle's position, so the beams and the
            // impact do not follow a castle that moves afterwards.
            var _endPosition = _castle.transform.position + new Vector3(0, 1f, 0);
            for (var i = 0; i < fireBeam.Length; i++)
            {
                fireBeam[i].gameObject.SetActive(true);
                var _lineRenderer = fireBeam[i];
                _lineRenderer.positionCount = 2;
                _lineRenderer.SetPosition(0, startBeam[i].transform.position);
                _lineRenderer.SetPosition(1, _endPosition);
            }

            fireBeamImpact.SetActive(true);
            fireBeamImpact.transform.position = _endPosition;

            yield return  new WaitForSeconds(3);
            // Deactivating the object also ends its coroutines. The flares, beams and impact stay
            // lit until the next use or a stop call hides them.
            gameObject.SetActive(false);
        }
    }
}
