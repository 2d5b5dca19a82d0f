/*
 * Moves this object each frame along x and z from the Horizontal and Vertical input axes, scaled
 * by speed per frame, not per second.
 */
using UnityEngine;

namespace BayatGames.SaveGamePro.Examples
{
    public class MoveTransform : MonoBehaviour
    {
        public float speed = 0.1f;

        // Update is called once per frame
        private void Update()
        {
            Vector3 position = transform.position;
            position.x += Input.GetAxis("Horizontal") * speed;
            position.z += Input.GetAxis("Vertical") * speed;
            transform.position = position;
        }
    }
}
