/*
 * Reads each listed upgrade option's stored level from BaseProfile, defaulting to 0, and
 * multiplies it by that option's step. The result is added to the matching stat of the assigned
 * PetStats through its setters, which raise the stat events. Options missing from the switch add
 * nothing.
 */
using System;

using UnityEngine;

namespace PetSystem
{
    /// <summary>
    /// Adds the shop's upgrade levels to a PetStats: each level, stored in BaseProfile under the
    /// option's name, is worth that option's step.
    /// </summary>
    public class PetStatsUpgreder : MonoBehaviour
    {
        [Serializable]
        public struct Upgrade
        {
            /// <summary>
            /// The option's enum name is the key under which its level is stored.
            /// </summary>
            public UpgradeOption option;
            public float step;
        }

        [SerializeField]
        private PetStats _stats;
        [SerializeField]
        private Upgrade[] _upgrades = new Upgrade[0];

        public void UpdateAllStats()
        {
            foreach (Upgrade upgrade in _upgrades)
            {
                // For example, a stored level of 3 with a step of 0.5 gives a bonus of 1.5, and a
                // missing level gives 0.
                float bonus = BaseProfile.ResolveValue<int>(upgrade.option.ToString(), 0) * upgrade.step;
                switch (upgrade.option)
                {
                    case UpgradeOption.PetHealth:
                        // The bonus is added to the current value, so each further call to
                        // UpdateAllStats adds it again.
                        _stats.HP += bonus;
                        break;
                    case UpgradeOption.PetHealthRegeneration:
                        _stats.Regeneration += bonus;
                        break;
                    case UpgradeOption.PetAttackDamage:
                        _stats.AttackDamage += bonus;
                        break;
                    case UpgradeOption.PetAttackSpeed:
                        _stats.AttackSpeed += bonus;
                        break;
                    case UpgradeOption.PetBulletsDefence:
                        _stats.BulletArmor += bonus;
                        break;
                    case UpgradeOption.PetEnergyDefence:
                        _stats.EnergyArmor += bonus;
                        break;
                    case UpgradeOption.PetExplosionsDefence:
                        _stats.ExplosionArmor += bonus;
                        break;
                }
            }
        }
    }
}
