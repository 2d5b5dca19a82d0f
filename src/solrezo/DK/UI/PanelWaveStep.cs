/*
 * Shows two timed banners, a stage title with text and a wave counter, each fading in and out with
 * DOTween and deactivating its frame once faded. The wave coroutine is kept so a new wave call
 * restarts it; stage calls run independently.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;




namespace Solrezo.DK.UI
{
    public class PanelWaveStep : MonoBehaviour
    {
        [Header("Stage")] [SerializeField] private Image _imgStageFrame;
        [SerializeField] private TMP_Text _txtStage;
        [SerializeField] private TMP_Text _txtStageContent;
        [SerializeField] private float _stageShowDuration = 0.8f;
        [Header("Wave")] [SerializeField] private Image _imgWaveFrame;
        [SerializeField] private TMP_Text _txtWave;
        [SerializeField] private float _waveShowDuration = 0.3f;

        private Coroutine _waveCoroutine;

        public void ShowStage(int stage, string content)
        {
            _txtStage.text = $"Stage {stage}";
            _txtStageContent.text = content;
            _imgStageFrame.gameObject.SetActive(true);
            StartCoroutine(ShowStageIEnum());
        }

        IEnumerator ShowStageIEnum()
        {
            // The stage banner waits 1.5 seconds, fades in over _stageShowDuration, then at once
            // fades out over 0.5 seconds before deactivating.
            yield return new WaitForSeconds(1.5f);
            _imgStageFrame.DOFade(1f, _stageShowDuration);
            yield return new WaitForSeconds(_stageShowDuration);
            _imgStageFrame.DOFade(0f, 0.5f).OnComplete(() => { _imgStageFrame.gameObject.SetActive(false); });
        }

        public void ShowWave(int wave, int total)
        {
            var d = 0f;
            if (wave == 1)
            {
                d = 1f;
            }

            // Stopping the previous coroutine lets a quick second call restart the sequence
            // instead of running two at once.
            if (_waveCoroutine != null)
                StopCoroutine(_waveCoroutine);
            _txtWave.text = $"Wave {wave}/{total}";
            // Zero-duration fades set both to transparent so the fade-in always starts from alpha
            // 0.
            _imgWaveFrame.DOFade(0, 0);
            _txtWave.DOFade(0, 0);

            _waveCoroutine = StartCoroutine(ShowWaveIEnum(d));
        }

        IEnumerator ShowWaveIEnum(float delay = 0f)
        {
            _imgWaveFrame.gameObject.SetActive(true);
            _txtWave.DOFade(1, 0.5f);
            _imgWaveFrame.DOFade(1, 0.5f);
            yield return new WaitForSeconds(1f);
            _txtWave.DOFade(0, 0.5f);
            _imgWaveFrame.DOFade(0, 0.5f).OnComplete(() => { _imgWaveFrame.gameObject.SetActive(false); });
        }
    }
}
