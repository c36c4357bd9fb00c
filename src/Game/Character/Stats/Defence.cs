using System;
using Game.Character.CharacterController;
using UnityEngine;

namespace Game.Character.Stats
{
    /// <summary>
    /// For each damage type, the share of its damage that is blocked (0 none, 1 all).
    /// </summary>
    [Serializable]
    public class Defence
    {
        // Indexed by DamageType.
        [SerializeField]
        private float[] values = new float[Enum.GetValues(typeof(DamageType)).Length];

        public void SetValue(DamageType damageType, float value)
        {
            values[(int)damageType] = value;
        }

        /// <summary>
        /// The damage left after the blocked share of its type is taken off.
        /// </summary>
        public float Apply(DamageType damageType, float damage)
        {
            return damage * (1 - Mathf.Clamp01(values[(int)damageType]));
        }
    }
}
