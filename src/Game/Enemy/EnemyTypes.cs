/*
 * Enemy behaviour enums: current action state, temperament and ragdoll phase, each numbered from 0
 * in declaration order.
 */
namespace Game.Enemy
{
    public enum ActionState
    {
        None,
        Waypoints,
        Enemy,
        RunOut
    }

    public enum ActionType
    {
        Coward,
        Neutral,
        Agressive
    }

    public enum RagdollState
    {
        Animated,
        Ragdolled,
        BlendToAnim
    }
}
