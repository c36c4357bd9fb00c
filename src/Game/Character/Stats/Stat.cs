using System;
using UnityEngine;

namespace Game.Character.Stats
{
    /// <summary>
    /// A value between 0 and Max that regains RegenPerSecond while its owner lives.
    /// </summary>
    [Serializable]
    public class Stat
    {
        [SerializeField]
        private float current = 100;
        [SerializeField]
        private float max = 100;
        [SerializeField]
        private float regenPerSecond;

        /// <summary>
        /// Kept between 0 and Max.
        /// </summary>
        public float Current
        {
            get { return current; }
            set { current = Mathf.Clamp(value, 0, max); }
        }

        public float Max { get { return max; } }

        public float RegenPerSecond { get { return regenPerSecond; } set { regenPerSecond = value; } }

        /// <summary>
        /// Fills the stat to its maximum.
        /// </summary>
        public void Setup()
        {
            current = max;
        }

        public void Setup(float current, float max)
        {
            this.max = max;
            Current = current;
        }
    }
}
