/*
 * Wraps a list of EnemyModel entries, which starts empty rather than null.
 */
using solrezo;
using solrezo.model;
using UnityEngine;
using System.Collections.Generic;


namespace solrezo.Character
{
    [SelectionBase]
    public class ListEnemy
    {
        public List<EnemyModel> listEnemy = new List<EnemyModel>();
    }
}
