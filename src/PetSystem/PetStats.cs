/*
 * Stores a pet's prefab and stat values as an asset, with one event per stat. A stat's event fires
 * with the new value whenever its setter runs. Copy moves another asset's values in through those
 * setters, so each listener hears all seven stats. The prefab changes silently, both in Copy and
 * in ClearPrefab.
 */
using System;

using UnityEngine;

namespace PetSystem
{
    /// <summary>
    /// A pet's prefab and its seven stats; every stat setter raises its update event.
    /// </summary>
    public class PetStats : ScriptableObject
    {
        [SerializeField]
        private GameObject _prefab;
        [SerializeField]
        private float _hp;
        [SerializeField]
        private float _regeneration;
        [SerializeField]
        private float _attackDamage;
        /// <summary>
        /// Defaults to 1, while every other stat defaults to 0.
        /// </summary>
        [SerializeField]
        private float _attackSpeed = 1;
        [SerializeField]
        private float _bulletArmor;
        [SerializeField]
        private float _energyArmor;
        [SerializeField]
        private float _explosionArmor;

        /// <summary>
        /// Each event carries the stat's new value, not the change from the old one.
        /// </summary>
        public event Action<float> OnHPUpdate;
        public event Action<float> OnRegenerationUpdate;
        public event Action<float> OnAttackDamageUpdate;
        public event Action<float> OnAttackSpeedUpdate;
        public event Action<float> OnBulletArmorUpdate;
        public event Action<float> OnEnergyArmorUpdate;
        public event Action<float> OnExplosionArmorUpdate;

        public GameObject Prefab
        {
            get { return _prefab; }
        }

        public float HP
        {
            get { return _hp; }
            set
            {
                // The field is written before the event, so a listener reading HP inside the
                // handler sees the new value.
                _hp = value;
                // The event fires on every assignment, even when the value is unchanged. A
                // compound += also passes through here once.
                if (OnHPUpdate != null)
                {
                    OnHPUpdate(value);
                }
            }
        }

        public float Regeneration
        {
            get { return _regeneration; }
            set
            {
                _regeneration = value;
                if (OnRegenerationUpdate != null)
                {
                    OnRegenerationUpdate(value);
                }
            }
        }

        public float AttackDamage
        {
            get { return _attackDamage; }
            set
            {
                _attackDamage = value;
                if (OnAttackDamageUpdate != null)
                {
                    OnAttackDamageUpdate(value);
                }
            }
        }

        public float AttackSpeed
        {
            get { return _attackSpeed; }
            set
            {
                _attackSpeed = value;
                if (OnAttackSpeedUpdate != null)
                {
                    OnAttackSpeedUpdate(value);
                }
            }
        }

        public float BulletArmor
        {
            get { return _bulletArmor; }
            set
            {
                _bulletArmor = value;
                if (OnBulletArmorUpdate != null)
                {
                    OnBulletArmorUpdate(value);
                }
            }
        }

        public float EnergyArmor
        {
            get { return _energyArmor; }
            set
            {
                _energyArmor = value;
                if (OnEnergyArmorUpdate != null)
                {
                    OnEnergyArmorUpdate(value);
                }
            }
        }

        public float ExplosionArmor
        {
            get { return _explosionArmor; }
            set
            {
                _explosionArmor = value;
                if (OnExplosionArmorUpdate != null)
                {
                    OnExplosionArmorUpdate(value);
                }
            }
        }

        public void ClearPrefab()
        {
            // No event fires, and Prefab returns null afterwards until Copy gives it a value
            // again.
            _prefab = null;
        }

        /// <summary>
        /// Takes the other's prefab and stats; the stats go through the setters so listeners hear
        /// them.
        /// </summary>
        public void Copy(PetStats other)
        {
            // The prefab is written directly, so it is already in place when the first stat event
            // fires below.
            _prefab = other._prefab;
            // Events fire from HP through to ExplosionArmor in this order. A listener on an early
            // stat still sees the later stats' old values.
            HP = other.HP;
            Regeneration = other.Regeneration;
            AttackDamage = other.AttackDamage;
            AttackSpeed = other.AttackSpeed;
            BulletArmor = other.BulletArmor;
            EnergyArmor = other.EnergyArmor;
            ExplosionArmor = other.ExplosionArmor;
        }
    }
}
