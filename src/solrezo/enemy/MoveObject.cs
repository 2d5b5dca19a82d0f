using UnityEngine;

namespace solrezo.enemy
{
    /// <summary>
    /// Walks an enemy down the screen toward the castle (enemies spawn at the top; a fall-back
    /// pushes them up) while isMove is set, at moveSpeed less the slow-down percentages: the
    /// debuff slow added and removed by IncreaseSlowDownPercent, and a timed slow from SlowDown.
    /// UseHighSpeed runs at the extra high speed instead, when one is set.
    /// </summary>
    public class MoveObject : MonoBehaviour
    {
        public bool isMove;
        public float moveSpeed;
        public bool UseHighSpeed;

        private float _highSpeed;
        private float _slowPercent;
        private float _timedSlowPercent;
        private float _timedSlowEnd;

        public void SetMoveSpeed(float speed, float extraHighSpeed)
        {
            moveSpeed = speed;
            _highSpeed = extraHighSpeed;
        }

        public void SetPostion(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// Slows by percent for time seconds; a new slow replaces the running one.
        /// </summary>
        public void SlowDown(float percent, float time)
        {
            _timedSlowPercent = percent;
            _timedSlowEnd = Time.time + time;
        }

        public void IncreaseSlowDownPercent(float percent)
        {
            _slowPercent += percent;
        }

        /// <summary>
        /// The speed this frame: the base (or high) speed less the slows, never below 0.
        /// </summary>
        public float CurrentSpeed()
        {
            float speed = UseHighSpeed && _highSpeed > 0 ? _highSpeed : moveSpeed;
            float slow = _slowPercent + (Time.time < _timedSlowEnd ? _timedSlowPercent : 0f);
            return speed * Mathf.Clamp01(1f - slow / 100f);
        }

        private void Update()
        {
            if (!isMove)
            {
                return;
            }

            transform.position += Vector3.down * (CurrentSpeed() * Time.deltaTime);
        }
    }
}
