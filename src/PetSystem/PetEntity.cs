/*
 * Drives a pet: it keeps the pet following and fighting for an owner, and it switches the pet to a
 * ragdoll when it dies. The Owner setter is the central point. It passes the owner to the
 * PetHitEntity, copies the owner's faction, and points the NavigateAgent at the owner. While an
 * owner exists it also runs a coroutine that warps a far, unseen pet closer along its path. Event
 * handlers subscribed in Awake keep navigation and animation in step with combat. When a target is
 * chosen or cleared, the follow target moves between that target and the owner.
 */
using System.Collections;

using UnityEngine;
using AI.Navigation;

namespace PetSystem
{
    public class PetEntity : MonoBehaviour
    {
        [SerializeField]
        private PetStats _stats;

        [SerializeField]
        private Game.Character.CharacterController.HitEntity _owner;
        [Header("Controllers")]
        [SerializeField]
        private Rigidbody _rigidbody;
        [SerializeField]
        private ColliderManager _colliderManager;
        [SerializeField]
        private PetHitEntity _hitEntity;
        [SerializeField]
        private PetAnimatorController _animatorController;
        [SerializeField]
        private NavigateAgent _navigateAgent;
        [SerializeField]
        private PetSkinHelper _petSkinHelper;
        /// <summary>
        /// Supplies the ragdoll that Dead swaps in and that Relive wakes up again.
        /// </summary>
        [SerializeField]
        private RagdollHelper petRagdollHelper;

        /// <summary>
        /// Distance from the owner, in world units, beyond which the auto-teleport loop may move
        /// the pet.
        /// </summary>
        [SerializeField]
        private float maxOwnerDistance = 10;

        /// <summary>
        /// Filled in Start, so IsVisible must not be read before Start has run.
        /// </summary>
        private System.Collections.Generic.IList<Renderer> renderers;

        /// <summary>
        /// Non-null only while the teleport loop runs, which lets the Owner setter start it at most
        /// once and stop it when the owner is cleared.
        /// </summary>
        private Coroutine AutoTeleportCoroutine;

        /// <summary>
        /// A value of -1 means not computed yet; PetRadius fills it in on first read and caches it.
        /// </summary>
        private float _petRadius = -1;
        /// <summary>
        /// Pet collider radius plus a 0.2 margin. It is added to the other body's radius so the
        /// agent stops at about the sum of the two radii.
        /// </summary>
        protected float PetRadius
        {
            get
            {
                if (_petRadius < 0)
                {
                    _petRadius = ColliderUtility.GetMaxColliderRadius(this) + 0.2f;
                }

                return _petRadius;
            }
        }

        public delegate void OwnerHanlder(PetEntity entity, Game.Character.CharacterController.HitEntity old, Game.Character.CharacterController.HitEntity current);
        /// <summary>
        /// Static, so one subscriber hears owner changes from every pet. It is raised only when the
        /// owner really changes, with the old and new owner.
        /// </summary>
        public static event OwnerHanlder OnSwitchOnwer;

        /// <summary>
        /// Fallback faction for an ownerless pet; Start overwrites it with the hit entity's own
        /// faction.
        /// </summary>
        private Game.Factions.Faction defaultFaction = Game.Factions.Faction.Dog;

        public PetStats Stats
        {
            get { return _stats; }
            internal set { _stats = value; }
        }

        public Game.Character.CharacterController.HitEntity Owner
        {
            get { return _owner; }
            set
            {
                // Assigning the same owner again does nothing and raises no event.
                if (_owner != value)
                {
                    Game.Character.CharacterController.HitEntity old = _owner;
                    _owner = value;
                    _hitEntity.Owner = value;
                    if (value != null)
                    {
                        // An owned pet fights on its owner's side; clearing the owner restores the
                        // faction captured in Start.
                        _hitEntity.Faction = value.Faction;
                        if (AutoTeleportCoroutine == null)
                        {
                            AutoTeleportCoroutine = StartCoroutine(AutoTeleportEnumerator());
                        }
                    }
                    else
                    {
                        _hitEntity.Faction = defaultFaction;
                        if (AutoTeleportCoroutine != null)
                        {
                            StopCoroutine(AutoTeleportCoroutine);
                            AutoTeleportCoroutine = null;
                        }
                    }

                    // _owner already holds the new value here, so this drops a current attack
                    // target that has just become the owner.
                    if (_hitEntity.AggresionTarget == _owner)
                    {
                        _hitEntity.AggresionTarget = null;
                    }

                    if (_owner != null)
                    {
                        _navigateAgent.FollowTarget(_owner.transform, ColliderUtility.GetMaxColliderRadius(_owner) + PetRadius);
                    }
                    else
                    {
                        _navigateAgent.FollowTarget(null);
                    }

                    // Raised last, after faction, teleport loop and navigation already reflect the
                    // new owner.
                    if (OnSwitchOnwer != null)
                    {
                        OnSwitchOnwer.Invoke(this, old, _owner);
                    }
                }
            }
        }

        public Rigidbody rigidbody { get { return _rigidbody; } }
        public ColliderManager colliderManager { get { return _colliderManager; } }
        public PetHitEntity hitEntity { get { return _hitEntity; } }
        public PetAnimatorController animatorController { get { return _animatorController; } }
        public NavigateAgent navigateAgent { get { return _navigateAgent; } }
        public PetSkinHelper petSkinHelper { get { return _petSkinHelper; } }

        /// <summary>
        /// True if any child renderer is currently drawn by some camera; an empty renderer list
        /// gives false.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                foreach (Renderer r in renderers)
                {
                    if (r.isVisible)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private const float ReliveWithOwnerTime = 30;
        /// <summary>
        /// Turns the components back on that Dead switched off and restores health. It follows the
        /// owner if there is one and otherwise stands still. The ragdoll is woken only when the pet
        /// object itself is inactive and the current ragdoll is active.
        /// </summary>
        public void Relive()
        {
            hitEntity.enabled = true;
            hitEntity.AggresionTarget = null;

            hitEntity.Resurrect();

            navigateAgent.enabled = true;
            if (Owner != null)
            {
                navigateAgent.FollowTarget(_owner.transform, ColliderUtility.GetMaxColliderRadius(_owner) + PetRadius);
            }
            else
            {
                navigateAgent.FollowTarget(null);
            }

            animatorController.enabled = true;

            if (!gameObject.activeSelf && petRagdollHelper.CurrentRagdoll != null && petRagdollHelper.CurrentRagdoll.gameObject.activeSelf)
            {
                petRagdollHelper.CurrentRagdoll.WakeUp();
            }
        }
        #region Unity methods
        protected virtual void Awake()
        {
            // Every subscription here is undone in OnDestroy, and the two lists must be kept
            // matched.
            hitEntity.DiedEvent += Dead;
            hitEntity.OnBeginAttack += BeginAttack;
            hitEntity.OnEndAttack += EndAttack;
            hitEntity.OnBreakAttack += EndAttack;
            hitEntity.OnAggressive += OnAggressive;
            animatorController.VelocityFunction += _getVelocity;
            navigateAgent.RunStateSwitch += RunHanlder;
            // Called once by hand so the animator starts with the agent's current run state rather
            // than waiting for the first switch.
            RunHanlder(navigateAgent, navigateAgent.IsRun);
        }

        protected virtual void Start()
        {
            renderers = GetComponentsInChildren<Renderer>();
            // Read here, before any owner faction is applied through the setter, so it captures
            // the hit entity's own faction.
            defaultFaction = hitEntity.Faction;
            hitEntity.Damage = Stats.AttackDamage;
            // _owner may be set as a serialized field without passing through the setter, so the
            // hit entity gets the owner here as well.
            if (Owner != null)
            {
                hitEntity.Owner = Owner;
            }
        }

        protected virtual void OnDestroy()
        {
            // Each check uses Unity's destroyed-object test, since these components may
            // already be destroyed during teardown.
            if (hitEntity)
            {
                hitEntity.DiedEvent -= Dead;
                hitEntity.OnBeginAttack -= BeginAttack;
                hitEntity.OnEndAttack -= EndAttack;
                hitEntity.OnBreakAttack -= EndAttack;
                hitEntity.OnAggressive -= OnAggressive;
            }

            if (animatorController) animatorController.VelocityFunction -= _getVelocity;
            if (navigateAgent) navigateAgent.RunStateSwitch -= RunHanlder;
        }

        #endregion

        #region Unity Events
        /// <summary>
        /// Feeds the animator a velocity scaled by top speed; for example, a velocity of 3 with
        /// MaxSpeed 6 gives a vector of length 0.5.
        /// </summary>
        private Vector3 _getVelocity()
        {
            return navigateAgent.Velocity / navigateAgent.MaxSpeed;
        }

        private void RunHanlder(NavigateAgent agent, bool runState)
        {
            animatorController.IsRun = runState;
        }

        /// <summary>
        /// Moves the ignore-collider set from the old target to the new one and makes the new
        /// target the follow target. When the target is cleared, following falls back to the owner.
        /// A disabled agent, for example during death, is not given a new follow target.
        /// </summary>
        private void OnAggressive(Game.Character.CharacterController.HitEntity oldTarget, Game.Character.CharacterController.HitEntity newTarget)
        {
            if (navigateAgent != null)
            {
                if (oldTarget != null)
                {
                    navigateAgent.RemoveIgnoreColliders(oldTarget.GetComponentsInChildren<Collider>());
                }

                if (newTarget != null)
                {
                    navigateAgent.AddIgnoreColliders(newTarget.GetComponentsInChildren<Collider>());
                    if (navigateAgent.enabled)
                    {
                        navigateAgent.FollowTarget(newTarget.transform, ColliderUtility.GetMaxColliderRadius(newTarget) + PetRadius);
                    }
                }
                else
                {
                    if (Owner != null)
                    {
                        if (navigateAgent.enabled)
                        {
                            // Following the owner again keeps the owner setter's spacing.
                            navigateAgent.FollowTarget(_owner.transform, ColliderUtility.GetMaxColliderRadius(_owner) + PetRadius);
                        }
                    }
                }
            }
        }

        private void BeginAttack()
        {
            animatorController.Attack(hitEntity.AttackSpeed);
        }

        private void EndAttack()
        {
            animatorController.EndAttack();
        }
        #endregion

        /// <summary>
        /// Checks every 0.06 s of game time while an owner exists. The loop ends by itself once
        /// _owner becomes null.
        /// </summary>
        private IEnumerator AutoTeleportEnumerator()
        {
            float AutoTeleportTime = 0.06f;
            float TeleportTimer = Time.time + AutoTeleportTime;
            bool isDistant = false;
            while (_owner != null)
            {
                while (Time.time < TeleportTimer)
                {
                    yield return new WaitForEndOfFrame();
                }

                TeleportTimer = Time.time + AutoTeleportTime;

                Vector3 teleportPointFrom = _navigateAgent.transform.position;
                Vector3 teleportPointTo = _owner.transform.position;

                // Teleports only when the pet is both too far away and not drawn by any camera.
                if (Vector3.Distance(teleportPointFrom, teleportPointTo) > maxOwnerDistance && !IsVisible)
                {
                    // The aggression target is dropped first so the attack loop does not pull the
                    // pet back.
                    if(_hitEntity.AggresionTarget != null)
                    {
                        _hitEntity.AggresionTarget = null;
                    }

                    Vector3[] way = _navigateAgent.Path;
                    isDistant = false;
                    // Walks the path from the last waypoint backwards. Once one waypoint lies
                    // farther than maxOwnerDistance from the owner, isDistant stays true, and the
                    // first off-screen waypoint from there on is taken. Example with the limit at
                    // 10 and owner distances 2, 6, 12, 18 in scan order: 2 and 6 are skipped, and
                    // 12 is taken if it is off-screen, otherwise 18. If no waypoint qualifies, the
                    // pet does not move.
                    for (int i = way.Length - 1; i >= 0; i--)
                    {
                        if (!isDistant)
                        {
                            isDistant = Vector3.Distance(way[i], teleportPointTo) > maxOwnerDistance;
                        }

                        if (isDistant && !PointVisible(way[i]))
                        {
                            navigateAgent.Warp(way[i]);
                            break;
                        }
                    }
                }
            }

            yield break;
        }

        /// <summary>
        /// Switches off combat, navigation and animation, then swaps in a ragdoll. Only an
        /// ownerless pet's ragdoll is scheduled for destruction; an owned one remains for Relive.
        /// </summary>
        private void Dead()
        {
            hitEntity.enabled = false;
            navigateAgent.enabled = false;
            animatorController.enabled = false;
            petRagdollHelper.Raplace(Game.Character.CharacterController.DamageType.Collision, false);

            if(Owner == null)
            {
                petRagdollHelper.StartDestroyed(5.0f);
            }
        }

        /// <summary>
        /// True when the point is in front of the main camera and strictly inside the viewport,
        /// with x and y both between 0 and 1; for example (0.5, 0.5, 3) counts and (1.2, 0.5, 3)
        /// does not.
        /// </summary>
        private bool PointVisible(Vector3 point)
        {
            Vector3 p = Camera.main.WorldToViewportPoint(point);
            return p.z > 0 && p.x > 0 && p.x < 1 && p.y > 0 && p.y < 1;
        }
    }
}
