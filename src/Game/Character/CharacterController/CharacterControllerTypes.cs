/*
 * Shared character-controller vocabulary: animation, damage and hit-effect kinds, targeting and
 * ranged-attack states, and an Obstacle record pairing an ObstacleType with wall contact data.
 */
using UnityEngine;

namespace Game.Character.CharacterController
{
    public enum AnimState
    {
        Move,
        MoveAim,
        Crouch,
        Death,
        Obstacle,
        Jump,
        WallClimb,
        GetInOutVehicle,
        Fly,
        FlyAim
    }

    public enum DamageType
    {
        Instant,
        MeleeHit,
        Bullet,
        Explosion,
        Water,
        Collision,
        Energy
    }

    public enum HitEffectType
    {
        Blood,
        Sparks
    }

    /// <summary>
    /// Plain value record; a default Obstacle has Type None (0) and a zeroed point, normal, height
    /// and distance.
    /// </summary>
    public struct Obstacle
    {
        public ObstacleType Type;
        public Vector3 WallPoint;
        public Vector3 WallNormal;
        public float Height;
        public float Distance;
    }

    public enum ObstacleType
    {
        None,
        ObstacleLow,
        ObstacleMedium,
        ObstacleHigh
    }

    public enum RangedAttackState
    {
        /// <summary>
        /// None is -1, so a zero-initialised field reads as Idle rather than None.
        /// </summary>
        None = -1,
        Idle = 0,
        Shoot,
        Recharge,
        ShootInFriendly
    }

    public enum TargetType
    {
        Enemy,
        Default,
        UseObject,
        None
    }
}
