/*
 * Holds one lazily created, shared set of enemy modifiers that boss skills write and hit code
 * reads; ResetBulf zeroes every field.
 */
namespace solrezo.enemy
{

    public class EnemyBulf
    {
        private static EnemyBulf _instance;

        
        public float speedBulf;
        public float damageBulf;
        public float armorBulf;
        public float damageDebuf;
        
        public static EnemyBulf GetInstance()
        {
            if (_instance == null)
                _instance = new EnemyBulf();
            return _instance;
        }

        public void ResetBulf()
        {
            speedBulf = 0;
            damageBulf = 0;
            armorBulf = 0;
            damageDebuf = 0;
        }
    }
}
