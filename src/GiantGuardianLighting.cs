/*
 * Drives a chained lightning attack. It strikes a first enemy, then hops to the nearest enemy
 * returned by the range tracker, up to noOfEnemy targets. At each target it moves one end of the
 * bolt and spawns an impact effect from the "Bullet" pool. After the first hit, each hop lowers
 * the damage by a fixed step times the hop index. When the chain finishes or runs out of targets,
 * the bolt clears its state and returns itself to the same pool. OnEnable clears the state again
 * when the bolt is reused.
 */
using System.Collections;
using System.Collections.Generic;
using DigitalRuby.LightningBolt;
using solrezo;
using solrezo.Character;
using UnityEngine;
using PathologicalGames;
using solrezo.BaseController;

[RequireComponent(typeof(LightningBoltScript))]
public class GiantGuardianLighting : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] float _changeTargetDuration = 0.5f;
    [SerializeField] float _reduceDmgAfterTurn = 10f;

    [SerializeField] LightningBoltScript _lineScript;
    [SerializeField] GameObject _hitImpactFX;
    [SerializeField] solrezo.enemy.Enemy _currentTarget;

    List<solrezo.enemy.Enemy> _hitEnemy = new List<solrezo.enemy.Enemy>();

    void Awake()
    {
        if (!_lineScript)
        {
            _lineScript = GetComponent<LightningBoltScript>();
        }
    }

    /// <summary>
    /// Clearing on enable stops a pooled bolt from carrying the target list of an earlier chain.
    /// </summary>
    void OnEnable()
    {
        ResetData();
    }

    public void Init(Vector3 startPosition, HeroDataModel heroData, solrezo.enemy.Enemy enemy, int noOfEnemy, float damageBasePercent)
    {
        StartCoroutine(DoAttack(startPosition, heroData, enemy, noOfEnemy, damageBasePercent));
    }

    IEnumerator DoAttack(Vector3 startPosition, HeroDataModel heroData, solrezo.enemy.Enemy enemy, int noOfEnemy, float damageBasePercent)
    {
        if (heroData == null || enemy == null)
            yield break;

        heroData.timeSlow = 1.5f;
        for (var i = 0; i < noOfEnemy; i++)
        {
            if (i == 0)
            {
                _currentTarget = enemy;
                _hitEnemy.Add(enemy);

                _lineScript.StartObject.transform.position = startPosition;
                _lineScript.EndObject.transform.position = _currentTarget.transform.position;

                enemy.AttachByHero(heroData, false, damageBasePercent);
                var _hitImpactFXPool = PoolManager.Pools["Bullet"].Spawn(_hitImpactFX, _currentTarget.transform.position, Quaternion.identity);

                yield return new WaitForSeconds(_changeTargetDuration);
                PoolManager.Pools["Bullet"].Despawn(_hitImpactFXPool);
            }
            else
            {
                // The previous target and the list of enemies already hit are passed in. A null
                // result ends the chain early.
                _currentTarget = GamePlayController.GetInstance().EnemyOnRange.GetNearestEnemy(_currentTarget, _hitEnemy);

                if (_currentTarget == null)
                {
                    Despawn();
                    yield break;
                }

                _hitEnemy.Add(_currentTarget);

                // The other end still sits on the previous target, so the bolt always spans the
                // last two targets. Hop 1 moves the start (enemy1 to enemy0), and hop 2 moves the
                // end (enemy1 to enemy2).
                if (i % 2 == 0)
                    _lineScript.EndObject.transform.position = _currentTarget.transform.position;
                else
                    _lineScript.StartObject.transform.position = _currentTarget.transform.position;

                var _hitImpactFXPool = PoolManager.Pools["Bullet"].Spawn(_hitImpactFX, _currentTarget.transform.position, Quaternion.identity);

                // Damage falls linearly with the hop index. With a base of 100 and the default
                // step of 10, hop 2 passes 80.
                _currentTarget.AttachByHero(heroData, false, damageBasePercent - (i * _reduceDmgAfterTurn));

                yield return new WaitForSeconds(_changeTargetDuration);

                // On the last hit the pool despawn of the whole bolt stops this coroutine, so the
                // impact effect is despawned before it.
                if (i == noOfEnemy - 1)
                {
                    PoolManager.Pools["Bullet"].Despawn(_hitImpactFXPool);
                    Despawn();
                    yield break;
                }
                PoolManager.Pools["Bullet"].Despawn(_hitImpactFXPool);
            }
        }

        // Reached only when the loop ends without an early exit, which happens only when noOfEnemy
        // is 1 or less.
        Despawn();
    }

    /// <summary>
    /// StopAllCoroutines also ends the DoAttack that called it, so every path of DoAttack calls
    /// this last. The state is reset before the transform goes back to the pool.
    /// </summary>
    private void Despawn()
    {
        StopAllCoroutines();
        ResetData();
        PoolManager.Pools["Bullet"].Despawn(this.transform);
    }

    private void ResetData()
    {
        _currentTarget = null;
        _hitEnemy.Clear();
    }
}
