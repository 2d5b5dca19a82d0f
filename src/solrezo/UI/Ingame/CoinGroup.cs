/*
 * Animated counter text: SetText replaces any running count with a coroutine that pops the
 * object's scale and counts the shown number from its current value to the target over _duration
 * seconds. The coroutine is kept in a field so disabling pauses it and enabling resumes the same
 * enumerator.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Solrezo.UI.Ingame
{
    using UnityEngine.UI;

    public class CoinGroup : MonoBehaviour
    {
        [SerializeField] private Text _textContent;
        [SerializeField] private float _duration = 0.5f;

        private int _score;
        private IEnumerator _counter;
       
        private void OnDestroy()
        {
            if (_counter != null)
                StopCoroutine(_counter);
        }

        private void OnDisable()
        {
            if (_counter != null)
                StopCoroutine(_counter);
        }

        private void OnEnable()
        {
            if (_counter != null)
                StartCoroutine(_counter);
        }

        public void SetText(int target)
        {
            if (_counter != null)
                StopCoroutine(_counter);

            _counter = CountTo(target);

            // An inactive object cannot start coroutines; the stored counter then starts from
            // OnEnable.
            if (this != null && this.gameObject.activeInHierarchy)
            {
                StartCoroutine(_counter);
            }
        }

        IEnumerator CountTo(int target)
        {
            try
            {
                this.gameObject.transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.2f).OnComplete(() =>
                {
                    if (this.gameObject != null)
                    this.gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
                });

            }
            catch(System.Exception e)
            {
            }

            var start = _score;
            // Per-frame linear steps with truncation: from 0 to 100 over 0.5 s, a frame at 0.25 s
            // shows 50.
            for (float timer = 0; timer < _duration; timer += Time.deltaTime)
            {
                float progress = timer / _duration;
                _score = (int) Mathf.Lerp(start, target, progress);
                _textContent.text = _score.ToString();
                yield return null;
            }

            try
            {
                // Setting the target exactly afterwards covers the loop ending before progress
                // reaches 1.
                _score = target;
                _textContent.text = _score.ToString();
            }
            catch(System.Exception e)
            {
                
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
