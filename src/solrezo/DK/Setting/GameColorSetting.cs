/*
 * Asset, created from the Setting/Color menu, that only stores colours: enemy tints for default,
 * hit, burn, poison, immortal and visibility states, plus castle default and hit colours for
 * taking damage.
 */
using UnityEngine;

namespace Solrezo.DK.Setting
{
    [CreateAssetMenu(fileName = "Data", menuName = "Setting/Color", order = 1)]
    public class GameColorSetting : ScriptableObject
    {
        [Header("Enemy Colors")] 
        public Color32 EnemyDefaultColor;

        public Color32 EnemyHitColor;
        public Color32 EnemyBurnColor;
        public Color32 EnemyPoisonColor;
        
        public Color32 EnemyImmortalColor;
        public Color32 EnemyInvisableColor;
        public Color32 EnemyVisableColor;
        
        [Header("Castle Colors")]
        public Color32 _castleTakeDmgDefaultColor;
        public Color32 _castleTakeDmgHitColor;
    }
}
