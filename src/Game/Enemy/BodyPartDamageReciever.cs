using Game.Character.CharacterController;
using UnityEngine;

namespace Game.Enemy
{
    /// <summary>
    /// A limb that passes every hit on to the entity it belongs to.
    /// </summary>
    public class BodyPartDamageReciever : HitEntity
    {
        [SerializeField]
        private HitEntity rerouteEntity;

        public HitEntity RerouteEntity { get { return rerouteEntity; } set { rerouteEntity = value; } }

        public override void OnHit(DamageType damageType, HitEntity owner, float damage, Vector3 point, Vector3 normal)
        {
            if (rerouteEntity != null)
            {
                rerouteEntity.OnHit(damageType, owner, damage, point, normal);
            }
        }
    }
}
