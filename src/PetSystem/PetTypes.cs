/*
 * Pet system contracts: damage-dealer subscription, skin containers with equip and unequip events,
 * and serializable Skin and SkinModule records tagged by PetSkinType.
 */
using System;
using System.Collections.Generic;
using Game.Character.CharacterController;
using Game.Weapons;
using UnityEngine;

namespace PetSystem
{
    internal interface IDamageDealerSupporter
    {
        /// <summary>
        /// Registers an AttackAction against a HitEntity and reports success as a bool; Unsubscribe
        /// takes the same pair.
        /// </summary>
        bool Subscribe(HitEntity damageDealer, AttackAction action);
        void Unsubscribe(HitEntity damageDealer, AttackAction action);
    }

    public delegate void SkinCotainerHandler(ISkinCotainer petItem);

    public interface ISkinCotainer
    {
        bool IsActivate { get; }
        IList<Skin> Skins { get; }

        event SkinCotainerHandler OnEquipEvent;
        event SkinCotainerHandler OnUnequipEvent;
    }

    public enum PetSkinType
    {
        /// <summary>
        /// Values are 1 and 10, so a zero-initialised Skin or SkinModule type matches neither
        /// member.
        /// </summary>
        Body = 1,
        Armor = 10
    }

    [Serializable]
    public struct Skin
    {
        public PetSkinType type;
        public Mesh mesh;
        public Material[] materials;
    }

    [Serializable]
    public struct SkinModule
    {
        /// <summary>
        /// PetSkinType is the one field that Skin and SkinModule share.
        /// </summary>
        public PetSkinType type;
        public SkinnedMeshRenderer renderer;
    }
}
