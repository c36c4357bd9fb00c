/*
 * Lists the kinds of object an explosion can act on, with None as the zero default.
 */
namespace Game.Effects
{
    public enum ExplodableTypes
    {
        None,
        Rigidbody,
        HitEntity,
        BodyPartDMGReceiver,
        PDO,
        Ragdoll
    }
}
