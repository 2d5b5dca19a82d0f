/*
 * Adds GameObject shortcuts that pass removal of one child by index, or of all children, on to the
 * same-named methods of its transform.
 */
using UnityEngine;

namespace BayatGames.SaveGamePro.Extensions
{

    public static class GameObjectExtensions
    {

        public static void DestroyChild( this GameObject gameObject, int index )
        {
            gameObject.transform.DestroyChild( index );
        }

        public static void DestroyChilds( this GameObject gameObject )
        {
            gameObject.transform.DestroyChilds();
        }

    }

}
