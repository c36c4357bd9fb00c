/*
 * GetRagdoll picks a ragdoll prefab by damage type and otherwise falls back to the default.
 */
using System;
using Game.Character.CharacterController;
using UnityEngine;

/// <summary>
/// The ragdoll prefab for each damage type, with a default for the rest.
/// </summary>
[Serializable]
public class RagdollOptions
{
    [Serializable]
    public struct DamageRagdoll
    {
        public DamageType damageType;
        public Ragdoll ragdoll;
    }

    [SerializeField]
    private Ragdoll defaultRagdoll;
    [SerializeField]
    private DamageRagdoll[] damageRagdolls = new DamageRagdoll[0];

    public Ragdoll GetRagdoll(DamageType damageType)
    {
        // The first entry of the type with a ragdoll set wins. Entries with none are passed over,
        // so an empty slot still leads to the default.
        foreach (DamageRagdoll damageRagdoll in damageRagdolls)
        {
            if (damageRagdoll.damageType == damageType && damageRagdoll.ragdoll != null)
            {
                return damageRagdoll.ragdoll;
            }
        }

        return defaultRagdoll;
    }
}
