/*
 * Animates a dropped coin with DOTween: a 0.5 s rise of 2 units, then a linear flight to the
 * target. After that it credits the coin value, plays the coin sound and destroys the object 0.3 s
 * later.
 */
using DG.Tweening;
using solrezo;
using solrezo.DataManager;
using UnityEngine;

namespace Solrezo.Base
{
    public class EnemyCoin : MonoBehaviour
    {
        public void SetData(int coinValue, Vector3 targetPosition)
        {
            var distance = Vector2.Distance(this.transform.position, targetPosition);
            // The distance is measured from the start point and cut to an int before scaling, so
            // 15.7 units gives 15 × 0.033 = 0.495 s, and anything under 1 unit gives 0 s.
            float duration = (int)distance * 0.033f;
            this.transform.DOMoveY(this.transform.position.y + 2, 0.5f).SetEase(Ease.OutQuart).OnComplete(() =>
            {
                this.transform.DOMove(targetPosition, duration).SetEase(Ease.Linear)
                    .OnComplete(() =>
                    {
                        EnemyWaveManager.Instance.CollectMoney(coinValue);
                        Destroy(this.gameObject,0.3f);
                        SoundManager.GetInstance().PlaySound(SoundManager.CoinInGame,1f);
                        return;
                    });
            });
            
        }
        
    }
}
