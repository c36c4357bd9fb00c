/*
 * Faction ids and the three relation levels between factions.
 */
namespace Game.Factions
{
    public enum Faction
    {
        NoneFaction = 0,
        Player,
        Civilian,
        Gang,
        Police,
        Military,
        Rednecks,
        Mafia,
        Yakuza,
        Transformer,
        BossMafia,
        /// <summary>
        /// Values jump here: BossMafia is 10, UFO_Researcher is 21, then Biotechnologist 22 through
        /// Dog 26.
        /// </summary>
        UFO_Researcher = 21,
        Biotechnologist,
        Medic,
        Aliens,
        Prisoner,
        Dog
    }

    public enum Relations
    {
        Friendly,
        Neutral,
        Hostile
    }
}
