using System;
using Game.Character.Stats;
using Game.Factions;
using Game.Weapons;
using PetSystem;
using UnityEngine;

namespace Game.Character.CharacterController
{
    /// <summary>
    /// Something that can be hit: takes defended damage off its Health, dies at zero and tells the
    /// damager's attack listeners what it hit.
    /// </summary>
    public class HitEntity : MonoBehaviour, IDamageDealerSupporter
    {
        [SerializeField]
        private Faction faction;
        [SerializeField]
        private Stat health = new Stat();
        [SerializeField]
        private Defence defence = new Defence();

        private bool isDead;

        // Told (damage dealt, victim) each time this entity hits something.
        private AttackAction attackListeners;

        public event Action DiedEvent;
        public event Action<float, HitEntity> DamageEvent;

        public Faction Faction { get { return faction; } set { faction = value; } }
        public Stat Health { get { return health; } }
        public Defence Defence { get { return defence; } }
        public bool IsDead { get { return isDead; } }

        protected virtual void Awake()
        {
            health.Setup();
        }

        protected virtual void FixedUpdate()
        {
            if (!isDead)
            {
                health.Current += health.RegenPerSecond * Time.fixedDeltaTime;
            }
        }

        /// <summary>
        /// Ignored while dead. The damage left after Defence comes off Health; at zero the entity
        /// dies.
        /// </summary>
        public virtual void OnHit(DamageType damageType, HitEntity owner, float damage, Vector3 point, Vector3 normal)
        {
            if (isDead)
            {
                return;
            }

            damage = defence.Apply(damageType, damage);
            health.Current -= damage;

            if (DamageEvent != null)
            {
                DamageEvent(damage, owner);
            }

            if (owner != null && owner.attackListeners != null)
            {
                owner.attackListeners(damage, this);
            }

            if (!isDead && health.Current <= 0)
            {
                isDead = true;
                if (DiedEvent != null)
                {
                    DiedEvent();
                }
            }
        }

        /// <summary>
        /// Alive again with full Health.
        /// </summary>
        public void Resurrect()
        {
            isDead = false;
            health.Setup();
        }

        bool IDamageDealerSupporter.Subscribe(HitEntity damageDealer, AttackAction action)
        {
            attackListeners += action;
            return true;
        }

        void IDamageDealerSupporter.Unsubscribe(HitEntity damageDealer, AttackAction action)
        {
            attackListeners -= action;
        }
    }
}
