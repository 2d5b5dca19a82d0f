/*
 * Uses the inherited Enemy behaviour unchanged, declaring no members.
 */
using Spine;
using UnityEngine;

namespace solrezo.enemy
{
    public class EnemyDevilTurtle : Enemy
    {
	    
    }
}
