/*
 * Handles a pet's combat: it chooses an attack target, runs a timed melee cycle and takes damage
 * from hard collisions. The target comes from three sources. Damage to the pet itself counts only
 * while it has no owner; damage to the owner goes through a TargetOrderer; and the owner's own
 * attacks set the victim directly. Setting AggresionTarget starts or stops a coroutine that checks
 * every fixed step whether the target is in front and within ray reach. That coroutine then begins
 * and finishes each attack. OnEnable and OnDisable re-create or drop the owner subscriptions and
 * the attack loop.
 */
using System.Collections;

using UnityEngine;

namespace PetSystem
{
    public class PetHitEntity : Game.Character.CharacterController.HitEntity
    {
        [Header("Pet Setting")]
        [SerializeField]
        private float _attackDistance = 1.5f;
        [SerializeField]
        private float attatckTime = 1.1f;
        [SerializeField]
        private float _damage = 1;

        [SerializeField]
        private LayerMask attackLayerMask;
        /// <summary>
        /// Minimum absolute collision force, after multipliers, that counts as a hit.
        /// </summary>
        [SerializeField]
        private float OnCollisionKnockingTreshold = 10.0f;
        [SerializeField]
        private RagdollHelper ragdollHelper;

        private float _attackSpeed = 1;

        private Rigidbody myRigidbody;

        private Game.Character.CharacterController.HitEntity _owner;
        private Game.Character.CharacterController.HitEntity _aggresionTarget;
        private TargetOrderer targetOrderer;

        private const float OnCollisionDamageCounter = 1;
        private const float OnBackCollisionRelativeForceCouter = 2;
        private const float OnBigDynamicCollisionForceCounter = 3;

        private bool attacking;
        private float attackingTime;

        private Coroutine AttackCoroutine;

        private RaycastHit attackHit;
        /// <summary>
        /// Time of the last attack raycast; a value of -1 makes the first check cast.
        /// </summary>
        private float raycastTime = -1;

        /// <summary>
        /// Half-angle in degrees of the cone in front of the pet within which it can attack.
        /// </summary>
        private float attackAngle = 60;

        public delegate void AggressiveAction(Game.Character.CharacterController.HitEntity oldTarget, Game.Character.CharacterController.HitEntity newTarget);
        public event AggressiveAction OnAggressive;

        public event System.Action OnBeginAttack;
        public event System.Action OnEndAttack;
        public event System.Action OnBreakAttack;

        public event System.Action OnCollision;

        public float Damage { get { return _damage; } set { _damage = value; } }
        public float AttackSpeed { get { return _attackSpeed; } set { _attackSpeed = value; } }
        public float AttackDistance { get { return _attackDistance; } set { _attackDistance = value; } }

        /// <summary>
        /// The pet answers its own damage only while ownerless and the owner's damage and attacks
        /// while owned. The owner subscriptions are moved only while the component is enabled,
        /// because OnEnable and OnDisable cover the disabled case.
        /// </summary>
        public Game.Character.CharacterController.HitEntity Owner
        {
            get { return _owner; }
            set
            {
                if (value == null && _owner != null)
                {
                    DamageEvent += TakeDamage;
                }
                else if (value != null && _owner == null)
                {
                    DamageEvent -= TakeDamage;
                }

                if (_owner != value && enabled)
                {
                    if (_owner != null)
                    {
                        _owner.DamageEvent -= OwnerTakeDamage;
                        DamageDealerSupporter.UnsubscribeToAttack(_owner, OwnerAttack);
                    }

                    _owner = value;

                    if (_owner != null)
                    {
                        _owner.DamageEvent += OwnerTakeDamage;
                        DamageDealerSupporter.SubscribeToAttack(_owner, OwnerAttack);
                    }
                }

                _owner = value;
            }
        }

        public Game.Character.CharacterController.HitEntity AggresionTarget
        {
            get
            {
                return _aggresionTarget;
            }
            set
            {
                // With aggression off, every assignment is ignored, including assignments of null.
                if(!_aggression)
                {
                    return;
                }

                // A hit on a body part is redirected to the entity that owns it, so one creature
                // is tracked as one target.
                if (value is Game.Enemy.BodyPartDamageReciever)
                {
                    value = (value as Game.Enemy.BodyPartDamageReciever).RerouteEntity;
                }

                if (_aggresionTarget != value)
                {
                    // A target whose layer is not in attackLayerMask is refused. OR-ing its layer
                    // bit into the mask changes the mask only when that bit was missing.
                    if (value != null && ((int)attackLayerMask | 1 << value.gameObject.layer) != (int)attackLayerMask)
                    {
                        return;
                    }

                    if (_aggresionTarget != null)
                    {
                        _aggresionTarget.DiedEvent -= DeadAggresionTarget;
                    }

                    Game.Character.CharacterController.HitEntity old = _aggresionTarget;
                    _aggresionTarget = value;

                    // Raised before the attack loop starts so listeners, such as PetEntity's
                    // navigation, can retarget first.
                    if (OnAggressive != null)
                    {
                        OnAggressive.Invoke(old, _aggresionTarget);
                    }

                    if (_aggresionTarget != null)
                    {
                        _aggresionTarget.DiedEvent += DeadAggresionTarget;
                        if (AttackCoroutine == null && enabled)
                        {
                            AttackCoroutine = StartCoroutine(AttackEnumerator());
                        }
                    }
                    else if (_aggresionTarget == null)
                    {
                        // Clearing the target interrupts an attack in progress through
                        // OnBreakAttack before the loop stops.
                        if (AttackCoroutine != null)
                        {
                            if (attacking)
                            {
                                BreakAttack();
                            }

                            StopCoroutine(AttackCoroutine);
                            AttackCoroutine = null;
                        }
                    }
                }
            }
        }

        private bool _aggression = true;
        public bool IsAggression
        {
            get
            {
                return _aggression;
            }
            set
            {
                // The target must be cleared before _aggression becomes false; afterwards the
                // AggresionTarget setter would return early and keep the old target.
                if (value == false && AggresionTarget != null)
                {
                    AggresionTarget = null;
                }

                _aggression = value;
            }
        }
        #region Unity Methods
        protected override void Awake()
        {
            base.Awake();

            // Feeds the pet the target chosen when its owner is hit; the 5f is passed to the
            // TargetOrderer as given.
            targetOrderer = new TargetOrderer(transform, 5f);
            myRigidbody = GetComponentInChildren<Rigidbody>();

            // The layer number is shared by all pets, so it is looked up only by the first Awake.
            if (bigDynamicLayerNumber == -1)
            {
                bigDynamicLayerNumber = LayerMask.NameToLayer("BigDynamic");
            }

            Health.Setup();

            if (Owner == null)
            {
                DamageEvent += TakeDamage;
            }
        }

        protected virtual void OnEnable()
        {
            // Every enable turns aggression back on, even if IsAggression was set to false
            // earlier.
            _aggression = true;

            // Resumes attacking a target kept while the pet was disabled.
            if (_aggresionTarget != null && AttackCoroutine == null)
            {
                AttackCoroutine = StartCoroutine(AttackEnumerator());
            }

            if (_owner != null)
            {
                _owner.DamageEvent += OwnerTakeDamage;
                DamageDealerSupporter.SubscribeToAttack(_owner, OwnerAttack);
            }
        }

        protected virtual void OnDisable()
        {
            if (AttackCoroutine != null)
            {
                StopCoroutine(AttackCoroutine);
                AttackCoroutine = null;
            }

            if (_owner != null)
            {
                _owner.DamageEvent -= OwnerTakeDamage;
                DamageDealerSupporter.UnsubscribeToAttack(_owner, OwnerAttack);
            }
        }

        /// <summary>
        /// A target kept while disabled keeps its death handler; a destroyed pet lets it go.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_aggresionTarget != null)
            {
                _aggresionTarget.DiedEvent -= DeadAggresionTarget;
            }
        }
        #endregion

        /// <summary>
        /// Retaliation by an ownerless pet happens only when the orderer has no target and the
        /// damager is neither the owner nor the pet itself.
        /// </summary>
        private void TakeDamage(float damage, Game.Character.CharacterController.HitEntity damager)
        {
            if (targetOrderer.Target == null &&
                damager != null &&
                damager != Owner &&
                damager != this)
            {
                AggresionTarget = damager;
            }
        }

        /// <summary>
        /// The damager is queued in the orderer, and the target becomes whatever the orderer ranks
        /// first, which may not be this damager.
        /// </summary>
        private void OwnerTakeDamage(float damage, Game.Character.CharacterController.HitEntity damager)//call for pet
        {
            if (damager != null && !damager.IsDead)
            {
                Debug.Log("OwnerTakeDamage");
                targetOrderer.Add(damager);
                AggresionTarget = targetOrderer.Target;
            }
        }

        /// <summary>
        /// Whatever living entity the owner hits becomes the pet's target directly, skipping the
        /// orderer.
        /// </summary>
        private void OwnerAttack(float damage, Game.Character.CharacterController.HitEntity victim)
        {
            if (victim != null && !victim.IsDead)
            {
                AggresionTarget = victim;
            }
        }
        #region Attack
        /// <summary>
        /// Records the start time that AttackEnumerator measures the swing against.
        /// </summary>
        private void BeginAttack()
        {
            if (OnBeginAttack != null)
            {
                OnBeginAttack.Invoke();
            }

            attacking = true;
            attackingTime = Time.time;
        }

        /// <summary>
        /// Checks again at the end of the swing, so a target that has moved out of the cone or out
        /// of reach takes no damage, but the end event still fires.
        /// </summary>
        private void EnaAttack()
        {
            if (CheckValidateAttack())
            {
                AggresionTarget.OnHit(Game.Character.CharacterController.DamageType.MeleeHit, this, Damage, Vector3.zero, Vector3.zero);
            }

            if (OnEndAttack != null)
            {
                OnEndAttack.Invoke();
            }

            attacking = false;
        }

        private void BreakAttack()
        {
            if (attacking)
            {
                if (OnBreakAttack != null)
                {
                    OnBreakAttack.Invoke();
                }

                attacking = false;
            }
        }

        /// <summary>
        /// Unsubscribes first, then asks the orderer for a fresh ranking and moves on to its next
        /// target, which may be null and then stops the loop.
        /// </summary>
        private void DeadAggresionTarget()
        {
            _aggresionTarget.DiedEvent -= DeadAggresionTarget;
            targetOrderer.ForceUpdateorder();
            AggresionTarget = targetOrderer.Target;
        }

        /// <summary>
        /// Example: with attatckTime 1.1 and AttackSpeed 2, a swing lasts 0.55 s of game time
        /// before EnaAttack applies damage. A new swing starts only on a later fixed step once the
        /// check passes again.
        /// </summary>
        private IEnumerator AttackEnumerator()
        {
            while (AggresionTarget != null)
            {
                if (!attacking)
                {
                    if (CheckValidateAttack())
                    {
                        BeginAttack();
                    }
                }
                else
                {
                    if (Time.time - attackingTime > attatckTime / AttackSpeed)
                    {
                        EnaAttack();
                    }
                }

                yield return new WaitForFixedUpdate();
            }
        }

        private bool CheckValidateAttack()
        {            
            if (AggresionTarget != null)
            {
                Vector3 direction = AggresionTarget.transform.position - transform.position;
                // Height is ignored, so the angle check compares only horizontal directions
                // against forward.
                direction.y = 0;
                direction.Normalize();

                if (Vector3.Angle(transform.forward, direction) < attackAngle)
                {
                    Ray attackray = new Ray(transform.position + 0.2f * Vector3.up, direction * _attackDistance);

                    // The ray is cast at most once per distinct Time.time value, and checks at the
                    // same time reuse the stored attackHit.
                    if (Time.time > raycastTime)
                    {
                        Physics.Raycast(attackray, out attackHit, _attackDistance, attackLayerMask, QueryTriggerInteraction.Ignore);
                        raycastTime = Time.time;
                    }

                    if (attackHit.collider != null)
                    {
                        // The hit counts if the collider itself or the body of its attached
                        // rigidbody is the current target.
                        Game.Character.CharacterController.HitEntity entity = attackHit.collider.GetComponent<Game.Character.CharacterController.HitEntity>();

                        if (entity != null && entity == AggresionTarget)
                        {
                            return true;
                        }
                        else if (attackHit.collider.attachedRigidbody != null)
                        {
                            entity = attackHit.collider.attachedRigidbody.GetComponent<Game.Character.CharacterController.HitEntity>();

                            if (entity != null && entity == AggresionTarget)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Collisions
        private void OnCollisionEnter(Collision collision)
        {
            // Impact strength is the relative velocity projected on the first contact normal.
            float force = Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal);

            if (collision.collider.gameObject.layer == bigDynamicLayerNumber)
            {
                force *= OnBigDynamicCollisionForceCounter;
            }

            // Multipliers stack: a speed of 4 along the normal from a BigDynamic object moving
            // along the pet's forward gives 4 × 3 × 2 = 24.
            if (Vector3.Dot(transform.forward, collision.relativeVelocity.normalized) > 0.2f)
            {
                force *= OnBackCollisionRelativeForceCouter;
            }

            // Below the threshold nothing happens. Otherwise the absolute force becomes collision
            // damage dealt by the pet to itself, and the ragdoll helper gets the collision.
            if (Mathf.Abs(force) < OnCollisionKnockingTreshold)
            {
                return;
            }

            if (OnCollision != null)
            {
                OnCollision.Invoke();
            }

            OnHit(Game.Character.CharacterController.DamageType.Collision, this, Mathf.Abs(force) * OnCollisionDamageCounter, collision.contacts[0].point, collision.contacts[0].normal.normalized);
            ragdollHelper.CollisionProcessing(collision);
        }

        /// <summary>
        /// Static, so it is shared by every pet; a value of -1 means the layer has not been looked
        /// up yet.
        /// </summary>
        private static int bigDynamicLayerNumber = -1;
        #endregion
    }
}
