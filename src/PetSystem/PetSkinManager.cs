/*
 * Gathers the skins of equipped pet items into one static list shared by every instance and
 * announces each change. Awake rebuilds the list from the items already active and subscribes to
 * their equip and unequip events. Equipping replaces any active skin of the same type. Unequipping
 * removes only that item's own skins.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace PetSystem
{
    /// <summary>
    /// Keeps the skins of the equipped pet items, at most one of each type.
    /// </summary>
    public class PetSkinManager : MonoBehaviour
    {
        [SerializeField]
        private PetItem[] _petItems = new PetItem[0];

        private static readonly List<Skin> activeSkins = new List<Skin>();

        /// <summary>
        /// Static, so listeners hear changes whichever manager instance made them.
        /// </summary>
        public static event Action OnChangeActiveSkins;

        public static IList<Skin> ActiveSkins
        {
            get { return activeSkins; }
        }

        private void Awake()
        {
            // The list is static, so each scene starts it again from its own activated items.
            activeSkins.Clear();
            foreach (PetItem item in _petItems)
            {
                if (item.IsActivate)
                {
                    AddSkins(item);
                }

                // Every item is subscribed, not only active ones, so later equips are heard too.
                item.OnEquipEvent += EquipHandler;
                item.OnUnequipEvent += UnequipHandler;
            }

            // Raised even when nothing was added, so listeners get the rebuilt list once per
            // Awake.
            RaiseChange();
        }

        private void OnDestroy()
        {
            foreach (PetItem item in _petItems)
            {
                if (item != null)
                {
                    item.OnEquipEvent -= EquipHandler;
                    item.OnUnequipEvent -= UnequipHandler;
                }
            }
        }

        private void EquipHandler(ISkinCotainer item)
        {
            AddSkins(item);
            RaiseChange();
        }

        private void UnequipHandler(ISkinCotainer item)
        {
            foreach (Skin skin in item.Skins)
            {
                // Each call removes the first entry equal to the item's skin. A type whose skin
                // now comes from another item keeps it.
                activeSkins.Remove(skin);
            }

            RaiseChange();
        }

        private static void AddSkins(ISkinCotainer item)
        {
            foreach (Skin skin in item.Skins)
            {
                // If a type A skin s1 is active and an item brings a type A skin s2, s1 is dropped
                // and s2 added, leaving one type A skin.
                activeSkins.RemoveAll(active => active.type == skin.type);
                activeSkins.Add(skin);
            }
        }

        private static void RaiseChange()
        {
            if (OnChangeActiveSkins != null)
            {
                OnChangeActiveSkins();
            }
        }
    }
}
