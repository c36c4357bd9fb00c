/*
 * Pet upgrade options, with None at 0, then health, regeneration, attack and three defence kinds
 * up to 7.
 */
namespace PetSystem
{
    public enum UpgradeOption
    {
        None,
        PetHealth,
        PetHealthRegeneration,
        PetAttackDamage,
        PetAttackSpeed,
        PetBulletsDefence,
        PetEnergyDefence,
        PetExplosionsDefence
    }
}
