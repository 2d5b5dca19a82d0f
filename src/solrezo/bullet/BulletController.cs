using UnityEngine;

namespace solrezo.bullet
{
    /// <summary>
    /// Has no behaviour; only empty Unity lifecycle methods.
    /// </summary>
    public class BulletController : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
