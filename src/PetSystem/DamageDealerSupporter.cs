using Game.Character.CharacterController;
using Game.Weapons;

namespace PetSystem
{
    /// <summary>
    /// Lets a listener hear what a damage dealer hits (damage dealt, victim).
    /// </summary>
    public static class DamageDealerSupporter
    {
        public static bool SubscribeToAttack(HitEntity damageDealer, AttackAction action)
        {
            IDamageDealerSupporter supporter = damageDealer;
            return supporter.Subscribe(damageDealer, action);
        }

        public static void UnsubscribeToAttack(HitEntity damageDealer, AttackAction action)
        {
            IDamageDealerSupporter supporter = damageDealer;
            supporter.Unsubscribe(damageDealer, action);
        }
    }
}
