using System.Collections.Generic;

using UnityEngine;

namespace AI.Navigation
{
    /// <summary>
    /// Plain stand-in for a navmesh agent: walks flat and straight toward a target, running when
    /// far, and holds a step whose ray hits a blocking collider.
    /// </summary>
    public class NavigateAgent : MonoBehaviour
    {
        [SerializeField]
        private float _walkSpeed = 2;
        [SerializeField]
        private float _maxSpeed = 6;
        [SerializeField]
        private float _angularSpeed = 120;
        [SerializeField]
        private float _runDistance = 5;

        // Rays start a little above the agent's origin so they pass over the ground it stands on.
        private const float RayHeight = 0.2f;

        private Transform target;
        private float radiusFollow;
        private Transform rotationTarget;
        private Vector3 velocity;
        private bool isRun;
        private float radius = -1;
        private Collider[] ownColliders;
        private readonly HashSet<Collider> ignoreColliders = new HashSet<Collider>();

        public delegate void RunStateHandler(NavigateAgent agent, bool isRun);
        public event RunStateHandler RunStateSwitch;

        public float MaxSpeed
        {
            get { return _maxSpeed; }
        }

        public float AngularSpeed
        {
            get { return _angularSpeed; }
        }

        public float RadiusFollow
        {
            get { return radiusFollow; }
        }

        public Vector3 Velocity
        {
            get { return velocity; }
        }

        public bool IgnoreDynamiceObstacle { get; set; }

        public bool IsRun
        {
            get { return isRun; }
            private set
            {
                if (isRun != value)
                {
                    isRun = value;
                    if (RunStateSwitch != null)
                    {
                        RunStateSwitch(this, value);
                    }
                }
            }
        }

        public bool HasReachedDestination
        {
            get { return target == null || FlatOffset(target.position).magnitude <= radiusFollow; }
        }

        /// <summary>
        /// Points a metre apart from the agent to the target, both ends included; only the agent's
        /// position without a target.
        /// </summary>
        public Vector3[] Path
        {
            get
            {
                if (target == null)
                {
                    return new Vector3[] { transform.position };
                }

                Vector3 from = transform.position;
                Vector3 to = target.position;
                int count = Mathf.CeilToInt(Vector3.Distance(from, to)) + 1;
                Vector3[] points = new Vector3[count];
                for (int i = 0; i < count; i++)
                {
                    points[i] = Vector3.MoveTowards(from, to, i);
                }

                return points;
            }
        }

        private float Radius
        {
            get
            {
                if (radius < 0)
                {
                    radius = ColliderUtility.GetMaxColliderRadius(this);
                }

                return radius;
            }
        }

        /// <summary>
        /// A null target stops following.
        /// </summary>
        public void FollowTarget(Transform target, float radius = 0)
        {
            this.target = target;
            radiusFollow = radius;
            rotationTarget = null;
        }

        public void Stop()
        {
            target = null;
            rotationTarget = null;
            velocity = Vector3.zero;
            IsRun = false;
        }

        public void Warp(Vector3 position)
        {
            transform.position = position;
            velocity = Vector3.zero;
        }

        public void OnNavMesh(Vector3 position)
        {
            Warp(position);
        }

        /// <summary>
        /// Turns in place toward the target at AngularSpeed until facing it.
        /// </summary>
        public void RotationToTarget(Transform target)
        {
            rotationTarget = target;
        }

        public void AddIgnoreColliders(Collider[] colliders)
        {
            foreach (Collider collider in colliders)
            {
                ignoreColliders.Add(collider);
            }
        }

        public void RemoveIgnoreColliders(Collider[] colliders)
        {
            foreach (Collider collider in colliders)
            {
                ignoreColliders.Remove(collider);
            }
        }

        private void FixedUpdate()
        {
            velocity = Vector3.zero;

            if (rotationTarget != null)
            {
                Vector3 look = FlatOffset(rotationTarget.position);
                if (look == Vector3.zero || TurnTo(look))
                {
                    rotationTarget = null;
                }

                return;
            }

            if (target == null)
            {
                return;
            }

            Vector3 offset = FlatOffset(target.position);
            float distance = offset.magnitude;
            IsRun = distance > _runDistance;
            if (distance <= radiusFollow)
            {
                return;
            }

            Vector3 direction = offset / distance;
            TurnTo(direction);
            float step = Mathf.Min((IsRun ? _maxSpeed : _walkSpeed) * Time.fixedDeltaTime, distance - radiusFollow);
            if (!Blocked(direction, step + Radius))
            {
                transform.position += direction * step;
                velocity = direction * (step / Time.fixedDeltaTime);
            }
        }

        private Vector3 FlatOffset(Vector3 point)
        {
            Vector3 offset = point - transform.position;
            offset.y = 0;
            return offset;
        }

        /// <summary>
        /// One physics step of turning toward the direction; true once facing it.
        /// </summary>
        private bool TurnTo(Vector3 direction)
        {
            Quaternion look = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, look, _angularSpeed * Time.fixedDeltaTime);
            return Quaternion.Angle(transform.rotation, look) < 0.1f;
        }

        private bool Blocked(Vector3 direction, float distance)
        {
            if (ownColliders == null)
            {
                ownColliders = GetComponentsInChildren<Collider>();
            }

            Vector3 origin = transform.position + Vector3.up * RayHeight;
            RaycastHit hit;
            // A collider that does not block is passed, and the ray goes on from just beyond it.
            while (distance > 0 && Physics.Raycast(new Ray(origin, direction), out hit, distance, ~0, QueryTriggerInteraction.Ignore))
            {
                Collider collider = hit.collider;
                bool passable = System.Array.IndexOf(ownColliders, collider) >= 0 ||
                    ignoreColliders.Contains(collider) ||
                    (IgnoreDynamiceObstacle && collider.attachedRigidbody != null);
                if (!passable)
                {
                    return true;
                }

                float advance = hit.distance + 0.01f;
                origin += direction * advance;
                distance -= advance;
            }

            return false;
        }
    }
}
