/*
 * Declares a Wolf enemy that adds nothing to Enemy and takes all its behavior from it.
 */
using UnityEngine;
using PathologicalGames;
using UnityEngine.U2D;
using Solrezo.Character;
using Random = UnityEngine.Random;

namespace solrezo.enemy
{
    public class EnemyWolf : Enemy
    {
      
    }
}
