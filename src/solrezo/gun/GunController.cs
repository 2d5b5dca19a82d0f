/*
 * Spawns player bullets in bursts whose pattern depends on the chosen weapon type and level.
 * GunFire fires loop volleys 0.05 s apart and builds each volley from fresh Instantiate calls of
 * the bullet prefab. Every bullet gets the same direction, except in the level-2 corner fan. Spawn
 * positions come from the transform cached in Start, so GunFire must not run before Start. Rocket
 * and laser types, and levels outside 1 to 4, produce empty volleys that still take their 0.05 s
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using solrezo.bullet;
using UnityEngine;

namespace solrezo.gun
{
    public class GunController : MonoBehaviour
    {
        /// <summary>
        /// Explicit values 1 to 4, but only TypeNormal and TypeCorner spawn anything in GunFire.
        /// </summary>
        public enum GunType
        {
            TypeNormal = 1,
            TypeCorner = 2,
            TypeRocket = 3,
            TypeLazer = 4
        }

        //Đây là loại vũ khí đang sử dụng
        public GunType gunType = GunType.TypeNormal;

        /// <summary>
        /// Selects the bullet layout in GunFire, where only levels 1 to 4 have a case.
        /// </summary>
        public int gunLevel = 1;
        /// <summary>
        /// Prefab cloned for every bullet. It must carry a BulletPlayerNormal component, because
        /// SetDirection is called on each clone.
        /// </summary>
        [SerializeField] private GameObject bullet;
        private float counterTime = 0;
        public float rate = 0.15f;


        //Chi tiết của các type vũ khí thì ở dưới này
        private Transform _transform;

        /// <summary>
        /// Caches the transform that GunFire reads for every spawn position.
        /// </summary>
        private void Start()
        {
            _transform = transform;
        }

        /// <summary>
        /// Fires loop volleys; a loop of 0 spawns nothing and only yields the final frame.
        /// </summary>
        private IEnumerator GunFire(int loop, Vector3 dir)
        {
            for (int i = 0; i < loop; i++)
            {
                switch (gunType)
                {
                    case GunType.TypeNormal:
                        // Normal pattern is a horizontal row of parallel bullets, one bullet per
                        // level.
                        switch (gunLevel)
                        {
                            case 1:

                                Instantiate(bullet, _transform.position, Quaternion.identity)
                                    .GetComponent<BulletPlayerNormal>()
                                    .SetDirection(dir);
                                break;
                            // Two bullets, 0.2 units left and right of the gun. Each of these
                            // single-pass loops runs its body exactly once.
                            case 2:
                                Vector3 a = _transform.position;
                                for (int index = 0; index < 1; index++)
                                {
                                    Vector3 b = a + Vector3.left * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Vector3 b = a + Vector3.right * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                break;
                            // Three bullets: 0.2 left, 0.2 right, and one at the centre.
                            case 3:
                                Vector3 a2 = _transform.position;

                                for (int index = 0; index < 1; index++)
                                {
                                    Vector3 b = a2 + Vector3.left * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Vector3 b = a2 + Vector3.right * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Vector3 b = a2;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                break;
                            // Four bullets at x offsets of -0.4, -0.2, +0.2 and +0.4, with the
                            // centre left empty.
                            case 4:
                                Vector3 a4 = _transform.position;

                                for (int index = 0; index < 1; index++)
                                {
                                    Vector3 b = a4 + 2 * Vector3.left * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 0; index < 1; index++)
                                {
                                    Vector3 b = a4 + 1 * Vector3.left * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Vector3 b = a4 + Vector3.right * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Vector3 b = a4 + 2 * Vector3.right * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                break;
                        }

                        break;
                    case GunType.TypeCorner:
                        // Corner differs from normal only at level 2; levels 1, 3 and 4 spawn the
                        // same layout as TypeNormal.
                        switch (gunLevel)
                        {
                            case 1:

                                Instantiate(bullet, _transform.position, Quaternion.identity)
                                    .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                break;
                            // Fan of three from the gun centre, where the side bullets get dir
                            // plus (-0.5, 0.5) and dir plus (0.5, 0.5). With dir (0, 1), the three
                            // head along (-0.5, 1.5), (0, 1) and (0.5, 1.5), about 18 degrees
                            // either side of centre. The summed vector is passed on without being
                            // normalized here.
                            case 2:
                                for (int index = 0; index < 1; index++)
                                {
                                    Instantiate(bullet, _transform.position, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>()
                                        .SetDirection(dir + new Vector3(-0.5f, 0.5f, 0));
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Instantiate(bullet, _transform.position, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Instantiate(bullet, _transform.position, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>()
                                        .SetDirection(dir + new Vector3(0.5f, 0.5f, 0));
                                }
                                break;
                            case 3:
                                Vector3 a2 = _transform.position;

                                for (int index = 0; index < 1; index++)
                                {
                                    Vector3 b = a2 + Vector3.left * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Vector3 b = a2 + Vector3.right * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Vector3 b = a2;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                break;
                            case 4:
                                Vector3 a3 = _transform.position;
                                for (int index = 0; index < 1; index++)
                                {
                                    Vector3 b = a3 + 2 * Vector3.left * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 0; index < 1; index++)
                                {
                                    Vector3 b = a3 + 1 * Vector3.left * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Vector3 b = a3 + Vector3.right * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }

                                for (int index = 1; index < 2; index++)
                                {
                                    Vector3 b = a3 + 2 * Vector3.right * 0.2f;
                                    Instantiate(bullet, b, Quaternion.identity)
                                        .GetComponent<BulletPlayerNormal>().SetDirection(dir);
                                }
                                break;
                        }

                        break;
                    case GunType.TypeRocket:
                        break;

                    case GunType.TypeLazer:
                        break;
                }

                // The pause follows every volley, including the last, so loop 3 takes about 0.15 s
                // plus the final frame.
                yield return new WaitForSeconds(.05f);
            }


            yield return null;
        }
    }
}
