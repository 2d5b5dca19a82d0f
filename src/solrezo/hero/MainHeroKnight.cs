/*
 * Knight hero. Its passive fires one enlarged bullet, skills 1 and 3 switch on their control
 * objects partway through the skill animation, and skill 2 triggers castle support plus a stat
 * buff. Each skill first runs the base animation, then uses the data that UpdateSkillData cached.
 */
using solrezo.bullet;
using solrezo.BaseController;
using solrezo.Character;
using UnityEngine;

namespace solrezo.hero
{
    public class MainHeroKnight : MainHeroIngameController
    {
        private CastleIngameController _castle;

        [SerializeField]
        private HeroSkillControll skill1Control;

        [SerializeField]
        private HeroSkillControll skill2Control;

        [SerializeField]
        private Hero1Skill3Controll skill3Control;

        [Header("Passive")]
        [SerializeField]
        private GameObject _passiveBulletPrefab;

        /// <summary>
        /// The loop runs once. The passive bullet is scaled to 6 and flies along the last
        /// attackDirection at the hero's bullet speed.
        /// </summary>
        public override void DoPassive()
        {
            for (int i = 0; i < 1; i++)
            {
                var _clone = _spawnPoolBullet.Spawn(_passiveBulletPrefab,
                    bulletStartPos.position, Quaternion.identity).gameObject;
                    _clone.transform.localScale = new Vector3(6,6);
                var bulletControl = _clone.GetComponent<BulletPlayerNormal>();

                bulletControl.SetDirectionWithSpeed(new Vector3(this.attackDirection.x,
                    this.attackDirection.y, 0), _heroData.GetBulletSpeed());
                bulletControl.SetHeroDataModel(_heroDataModel);
                SoundManager.GetInstance().PlaySoundShoot(CurHero, transform);
            }
        }

        public override void UsedSkill1(Vector2 direction)
        {
            // GetSkillData is 1-based here, so index 1 is the first skill.
            if(GetSkillData(1)== null)return;
            
            base.UsedSkill1(direction);
            // base.UsedSkill1 returns early when the skill is not ready, so the check is repeated
            // here before any effects are scheduled.
            if (!GetSkill1State())
                return;
            
            // The effect starts two thirds of the way into the clip, so a 0.9 s clip gives 0.6 s.
            // The control is hidden again 3 s after it appears.
            PlayCoroutine(_skill1Asset.Animation.duration / 1.5f, () =>
            {
                skill1Control.SetHeroData(GetSkillData(1));
                skill1Control.gameObject.SetActive(true);
                skill1Control.AttachEnemy();
                PlayCoroutine(3f, () =>
                {
                    skill1Control.gameObject.SetActive(false);
                });
            });

        }

        public override void UsedSkill2()
        {
            if(GetSkillData(2)== null)return;
            
            base.UsedSkill2();
            
            // The castle controller is looked up on first use and then cached.
            if (_castle == null)
            {
                _castle = CastleIngameController.GetInstance();
            }

            // skillList[1] is the second skill, paired with GetSkillData(2). Unlike skills 1 and
            // 3, no ready check follows the base call.
            _castle.UsedSkillSupport(GetCurHero().skillList[1], GetSkillData(2));
            UsedSkillBulfActive(GetCurHero().skillList[1]);
        }

        public override void UsedSkill3(Vector2 direction)
        {
            if(GetSkillData(3) == null)return;
            
            base.UsedSkill3(direction);
            if (!GetSkill3State())
                return;
            // Uses the same two-thirds timing; skill3Control stays active afterwards.
            PlayCoroutine(_skill3Asset.Animation.duration / 1.5f, () =>
            {
                skill3Control.gameObject.SetActive(true);
                skill3Control.SetHeroData(GetSkillData(3));
                skill3Control.ShowListCollider2dSkill();
            });
        }
    }
}
