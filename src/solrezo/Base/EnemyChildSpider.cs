/*
 * An Enemy whose Start replaces its GameObject's name with the class name.
 */
using solrezo.enemy;
using UnityEngine;

namespace Solrezo.Base
{
    public class EnemyChildSpider : Enemy
    {
        
        void Start()
        {
            this.name = nameof(EnemyChildSpider);
        }
    }
}
