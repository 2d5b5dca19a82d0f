/*
 * Example that saves a Transform under the key "transform" and restores it, either into the
 * existing target or by creating a new object when the target is gone.
 */
using UnityEngine;

namespace BayatGames.SaveGamePro.Examples
{

    public class SaveTransform : MonoBehaviour
    {

        public Transform target;

        private void Awake()
        {
            if (target == null)
            {
                target = transform;
            }
        }

        public void DestroyTarget()
        {
            var parent = target;
            while (parent.parent != null)
            {
                parent = parent.parent;
            }
            // Destroying the root removes the whole hierarchy, so target then tests equal to null
            // and Load takes its create branch.
            Destroy(parent.gameObject);
        }

        public void Save()
        {
            SaveGame.Save<Transform>("transform", target);
        }

        public void Load()
        {
            if (target == null)//IF THE TRANSFORM DOES NOT EXIST, CREATE IT;
                target = SaveGame.Load<Transform>("transform");
            else
                SaveGame.LoadInto<Transform>("transform", target);
        }

    }
}
