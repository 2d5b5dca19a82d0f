/*
 * Archer version of the main in-game hero. Each normal shot is fired at the end of the spin
 * attack. It spawns one pooled bullet toward attackDirection, unless the passive turn counter says
 * this turn fires a spread of five bullets instead. Skill 1 points the look-at point at a clamped
 * target and spawns its projectile halfway through the skill animation. Skill 2 triggers the
 * castle's support skill and spawns an effect halfway through its own animation. Skill 3 only runs
 * the base behaviour and its state check.
 */
using UnityEngine;
using solrezo.bullet;
using solrezo.Character;
using solrezo.BaseController;
using PathologicalGames;
using Solrezo.Character;
namespace solrezo.hero
{
public class MainHeroArcher : MainHeroIngameController
{
    private CastleIngameController _castle;

    [SerializeField]
    private GameObject skill1Prefabs;
    [SerializeField]
    private GameObject skill2Prefabs;

    [SerializeField]
    private GameObject _fxBowCharge;
    [SerializeField]
    private GameObject _fxBowChargeLoop;
    [SerializeField]
    private GameObject _fxBowChargeEnd;




    /// <summary>
    /// Offsets for the five passive bullets. Each x is subtracted from attackDirection.x and y is
    /// kept, which spreads the shots in a fan around the aim. DoPassive reads five entries, so the
    /// array needs at least five.
    /// </summary>
    [SerializeField]
    private Vector2[] _passiveDirect= { new Vector2(0, 1), new Vector2(1.5f, 1) , new Vector2(3f, 1), new Vector2(-3f, 1), new Vector2(-1.5f, 1) };
    public override void SpinAttackEndEvent()
    {
        // For ValueToActive 3: a counter of 4 fires the passive and moves the counter to 5. A
        // counter of 5 or more fires the passive and resets the counter to 0. Any lower counter
        // fires a normal bullet. This method does not change the counter on a normal shot.
        if (CurHero.Passive.ActiveType == CharacterPassive.PasiveActiveType.AfterXShootTurn )
        {
            if (this._passiveTurnCount == CurHero.Passive.ValueToActive + 1)
            {
                this.DoPassive();
                this._passiveTurnCount += 1;
                return;
            }
            else if (this._passiveTurnCount >= CurHero.Passive.ValueToActive + 2)
            {
                this.DoPassive();
                this._passiveTurnCount = 0;
                return;
            }
        }

        // Normal bullets come from the pool named Bullet and are set up before they are activated.
        BulletPlayerNormal _bullet = PoolManager.Pools["Bullet"].Spawn(bulletPrefab, bulletStartPos.position, Quaternion.identity).gameObject.GetComponent<BulletPlayerNormal>();
        _bullet.SetDirectionWithSpeed(attackDirection, _heroData.GetBulletSpeed());
        _bullet.SetHeroDataModel(_heroDataModel);
        _bullet.gameObject.SetActive(true);
        SoundManager.GetInstance().PlaySoundShoot(CurHero,transform);
    }

    public override void DoPassive()
    {
        for (int i = 0; i < 5; i++)
        {
            // Passive bullets come from _spawnPoolBullet, and a shoot sound plays for each of the
            // five.
            BulletPlayerNormal _bullet = _spawnPoolBullet.Spawn(bulletPrefab, bulletStartPos.position, Quaternion.identity).gameObject.GetComponent<BulletPlayerNormal>();
            _bullet.SetDirectionWithSpeed(new Vector3(attackDirection.x - _passiveDirect[i].x,attackDirection.y,0), _heroData.GetBulletSpeed());
            _bullet.SetHeroDataModel(_heroDataModel);
            SoundManager.GetInstance().PlaySoundShoot(CurHero, transform);
        }
    }

    public override void UsedSkill1(Vector2 direction)
    {
        base.UsedSkill1(direction);
        if (!GetSkill1State())
        {
            return;
        }

        // The target is the hero's position plus the direction. Its y is raised to at least -2
        // before heroPointLookUp is moved there.
        Vector2 _targetpos = (Vector2)transform.position + direction;

        if(_targetpos.y<-2)
        {
            _targetpos.y = -2;
        }
        
        if(heroPointLookUp!=null)
        {
            heroPointLookUp.position = _targetpos;
        }
        
        
        SoundManager.GetInstance().PlaySound(SoundManager.skill_1_02, 1);
        // The projectile spawns halfway through the skill 1 animation. It flies along the raw
        // direction, not the clamped target, and is tagged Skill.
        PlayCoroutine(_skill1Asset.Animation.Duration/2, () =>
        {
            GameObject _bulletPre = Instantiate(this.skill1Prefabs, bulletStartPos.position, Quaternion.identity);
            BulletPlayerNormal _bullet = _bulletPre.GetComponent<BulletPlayerNormal>();
            _bullet.SetDirection(direction);
            _bullet.SetHeroDataModel(GetSkillData(1));
            _bulletPre.tag = "Skill";
        });
    }

    public override void UsedSkill2()
    {
        base.UsedSkill2();
        if (this._castle == null)
        {
            _castle = CastleIngameController.GetInstance();
        }
        // _castle is fetched on first use and cached. The second entry of the skill list and the
        // skill 2 data are passed to the castle.
        _castle.UsedSkillSupport(GetCurHero().skillList[1], GetSkillData(2));


        // The skill 2 effect is spawned at the hero's position halfway through the skill 2
        // animation.
        PlayCoroutine(_skill2Asset.Animation.Duration / 2, () =>
        {
            Instantiate(this.skill2Prefabs, this.transform.position, Quaternion.identity);
        });
      
    }

    public override void UsedSkill3(Vector2 _direction)
    {
        base.UsedSkill3(_direction);
        if (!GetSkill3State())
        {
            return;
        }

    }
}
}
