/*
 * Shows a pooled damage number that pops up, drifts upward while shrinking, fades out and then
 * returns itself to the "IngameItems" pool. Both Show overloads run the same tween chain. One
 * takes an int and the other a ready-made string.
 */
using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextDamage : MonoBehaviour
{
    [SerializeField] private TMP_Text _txtNumber;
    [SerializeField] private Color32 _colorNormal;
    [SerializeField] private Color32 _colorCrit;
    
    public void Show(int damage, bool isCrit = false)
    {
        _txtNumber.text = damage.ToString();
        // Assigning the full color also brings back the alpha that the previous fade left at zero.
        _txtNumber.color = isCrit ? _colorCrit : _colorNormal;
        // The pop starts from the current scale, which after a previous use is 0.7. It grows to
        // 1.5 in 0.2s. Then the number moves up one unit while shrinking to 0.7 over 0.3s, and
        // finally fades over 0.3s, about 0.8s in all.
        this.transform.DOScale(1.5f, 0.2f).SetEase(Ease.OutQuart).OnComplete(() =>
            {
                this.transform.DOMoveY(transform.position.y + 1f, 0.3f);
                this.transform.DOScale(.7f, .3f).SetEase(Ease.InCubic).OnComplete(delegate
                {
                    _txtNumber.DOFade(0, 0.3f).OnComplete(() =>
                    {
                        PoolManager.Pools["IngameItems"].Despawn(transform);
                    });
                });
            }
        );
    }

    public void Show(string content, bool isCrit = false)
    {
        _txtNumber.text = content;
        _txtNumber.color = isCrit ? _colorCrit : _colorNormal;
        this.transform.DOScale(1.5f, 0.2f).SetEase(Ease.OutQuart).OnComplete(() =>
            {
                this.transform.DOMoveY(transform.position.y + 1f, 0.3f);
                this.transform.DOScale(.7f, .3f).SetEase(Ease.InCubic).OnComplete(delegate
                {
                    _txtNumber.DOFade(0, 0.3f).OnComplete(() =>
                    {
                        PoolManager.Pools["IngameItems"].Despawn(transform);
                    });
                });
            }
        );
    }
}
