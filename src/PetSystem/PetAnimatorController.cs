/*
 * Feeds the pet's Animator each frame with the speed a listener reports, and sets the run and
 * attack parameters when asked. Jump starts a coroutine that moves the root from where it stands
 * toward a target while adding an upward arc. At the end it snaps onto the target and calls the
 * given callback.
 */
using System;
using System.Collections;

using UnityEngine;

namespace PetSystem
{
    /// <summary>
    /// Drives the pet's Animator (parameters Speed, Run, Attack, AttackSpeed) and moves the pet
    /// root along a jump arc. Sits on the pet root.
    /// </summary>
    public class PetAnimatorController : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private float _jumpTime = 0.5f;
        [SerializeField]
        private float _jumpHeight = 1f;

        /// <summary>
        /// Parameter names are hashed once here, so the Animator calls below never hash strings.
        /// </summary>
        private static readonly int SpeedHash = Animator.StringToHash("Speed");
        private static readonly int RunHash = Animator.StringToHash("Run");
        private static readonly int AttackHash = Animator.StringToHash("Attack");
        private static readonly int AttackSpeedHash = Animator.StringToHash("AttackSpeed");

        /// <summary>
        /// Invoking a multicast Func returns only the last subscriber's result, so only one
        /// velocity source counts.
        /// </summary>
        public event Func<Vector3> VelocityFunction;

        public bool IsRun
        {
            get { return _animator.GetBool(RunHash); }
            set { _animator.SetBool(RunHash, value); }
        }

        public void Attack(float speed)
        {
            // The speed is set before the Attack flag, so the attack state reads it as soon as it
            // starts.
            _animator.SetFloat(AttackSpeedHash, speed);
            _animator.SetBool(AttackHash, true);
        }

        public void EndAttack()
        {
            _animator.SetBool(AttackHash, false);
        }

        public void Jump(Transform target, Action onEnd)
        {
            StartCoroutine(JumpEnumerator(target, onEnd));
        }

        private void Update()
        {
            if (VelocityFunction != null)
            {
                _animator.SetFloat(SpeedHash, VelocityFunction().magnitude);
            }
        }

        private IEnumerator JumpEnumerator(Transform target, Action onEnd)
        {
            Vector3 start = transform.position;
            float startTime = Time.time;
            float t = 0;
            while (t < 1)
            {
                // The end follows the target, which may move with its vehicle.
                transform.position = Vector3.Lerp(start, target.position, t) + Vector3.up * (4 * _jumpHeight * t * (1 - t));
                yield return null;
                // The time is measured after the yield, so the first frame draws t = 0 at the
                // start point.
                t = (Time.time - startTime) / _jumpTime;
            }

            // The last t can pass 1, so the pet is placed exactly on the target before onEnd runs.
            transform.position = target.position;
            onEnd();
        }
    }
}
