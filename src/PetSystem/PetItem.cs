/*
 * Represents a shop pet item that is also a skin container: equipping and unequipping raise events
 * and store an activation flag in the profile. Init loads that flag lazily, and only for items
 * found in the bought list for the current currency. Every ID that was ever activated is kept in a
 * stored array so that ClearActivated can remove all the flags.
 */
using Game.Items;
using Game.Shop;
using PlacementSystem;
using System.Collections.Generic;
using UnityEngine;

namespace PetSystem
{
    public class PetItem : GameItem, ISkinCotainer
    {
        [SerializeField]
        private PetSkinHelper _skinHelper;
        [SerializeField]
        private Skin _skin;
        /// <summary>
        /// A static list shared by all pet items; it is reloaded from the profile each time
        /// IsActivate is set.
        /// </summary>
        private static List<int> _acivatePetItemID = new List<int>();
        private bool inited;
        private IList<Skin> _skins;
        private bool _isAcivate;

        public event SkinCotainerHandler OnEquipEvent;
        public event SkinCotainerHandler OnUnequipEvent;

        /// <summary>
        /// Lazily wraps the single serialized skin in a list; OnValidate rebuilds it when the skin
        /// is edited.
        /// </summary>
        public IList<Skin> Skins {
            get {
                if (_skins == null)
                {
                    _skins = new List<Skin>
                    {
                        _skin
                    };
                }
                return _skins;
            }
        }
        public PetSkinHelper SkinHelper => _skinHelper;
        public bool IsActivate
        {
            get
            {
                Init();
                return _isAcivate;
            }
            protected set
            {
                _isAcivate = value;
                // Stored under a key built from the shop item ID, which stays the same from one run
                // to the next, unlike the Unity instance id.
                BaseProfile.StoreValue(value, "PetItemActivate" + ID);
                // The list is reloaded before adding so IDs stored by other items are kept, and an
                // ID is never added twice. Deactivating keeps the ID, so ClearActivated still
                // clears its flag.
                _acivatePetItemID = new List<int>(BaseProfile.ResolveArray<int>("_acivatePetItemID") ?? new int[0]);
                if (!_acivatePetItemID.Contains(ID))
                {
                    _acivatePetItemID.Add(ID);
                    BaseProfile.StoreArray(_acivatePetItemID.ToArray(), "_acivatePetItemID");
                }
            }
        }
        public static void ClearActivated()
        {
            int[] ids = BaseProfile.ResolveArray<int>("_acivatePetItemID");
            if (ids != null)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    BaseProfile.ClearValue("PetItemActivate" + ids[i]);
                }
            }
            BaseProfile.ClearArray<int>("_acivatePetItemID");
        }
        public GameObject GetPreviewObject()
        {
            // Returns a new instance dressed in Skins; the caller is responsible for the created
            // object.
            PetSkinHelper skinHelper = Object.Instantiate(SkinHelper);
            skinHelper.PutOn(Skins);
            return skinHelper.gameObject;
        }
        public void Equip()
        {
            if (OnEquipEvent != null)
            {
                // The events fire before the activation flag changes.
                OnEquipEvent.Invoke(this);
            }
            IsActivate = true;
        }
        public void Unequip()
        {
            if (OnUnequipEvent != null)
            {
                OnUnequipEvent.Invoke(this);
            }
            IsActivate = false;
        }
        #region Unity
        public override void Init()
        {
            if (inited)
            {
                return;
            }
            base.Init();
            // The bought dictionary is chosen by ShopVariables.gemPrice. An item not in it reads
            // as inactive even if a flag was stored for it.
            Dictionary<int, int> buyitems = ShopVariables.gemPrice ? ShopManager.BoughtItemsGems : ShopManager.BoughtItemsCoins;
            if (buyitems != null && buyitems.ContainsKey(ID))
            {
                _isAcivate = BaseProfile.ResolveValue<bool>("PetItemActivate" + ID, false);
            }
            else
            {
                _isAcivate = false;
            }
            inited = true;
        }
        private void Reset()
        {
            Type = ItemsTypes.Pet;
            PreviewVariables = new PreviewVariables
            {
                CameraPosition = PreviewCameraPositions.Pet,
                ItemPosition = PreviewItemPositions.Pet
            };
        }
        private void OnValidate()
        {
            _skins = new List<Skin>
            {
                _skin
            };
        }
        #endregion Unity
    }
}
