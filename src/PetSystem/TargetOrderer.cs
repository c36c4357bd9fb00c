using System.Collections.Generic;
using Game.Character.CharacterController;
using UnityEngine;

namespace PetSystem
{
    /// <summary>
    /// Keeps the added entities ordered by distance from a point; Target is the nearest living one.
    /// </summary>
    public class TargetOrderer
    {
        private readonly Transform from;
        private readonly float updateTime;
        private readonly List<HitEntity> targets = new List<HitEntity>();
        private float orderTime;

        public TargetOrderer(Transform from, float updateTime)
        {
            this.from = from;
            this.updateTime = updateTime;
        }

        /// <summary>
        /// The order is renewed first when it is older than updateTime.
        /// </summary>
        public HitEntity Target
        {
            get
            {
                if (Time.time - orderTime > updateTime)
                {
                    ForceUpdateorder();
                }

                foreach (HitEntity target in targets)
                {
                    if (target != null && !target.IsDead)
                    {
                        return target;
                    }
                }

                return null;
            }
        }

        public void Add(HitEntity entity)
        {
            if (!targets.Contains(entity))
            {
                targets.Add(entity);
            }

            ForceUpdateorder();
        }

        /// <summary>
        /// Drops dead or destroyed entities and orders the rest, nearest first.
        /// </summary>
        public void ForceUpdateorder()
        {
            targets.RemoveAll(target => target == null || target.IsDead);

            Vector3 position = from.position;
            targets.Sort((a, b) => Vector3.Distance(position, a.transform.position).CompareTo(Vector3.Distance(position, b.transform.position)));
            orderTime = Time.time;
        }
    }
}
