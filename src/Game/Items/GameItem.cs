using Game.Shop;
using UnityEngine;

namespace Game.Items
{
    /// <summary>
    /// An item of the shop: its shop ID, its kind and how the shop previews it.
    /// </summary>
    public class GameItem : MonoBehaviour
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private ItemsTypes type;
        [SerializeField]
        private PreviewVariables previewVariables;

        public int ID { get { return id; } }
        public ItemsTypes Type { get { return type; } protected set { type = value; } }
        public PreviewVariables PreviewVariables { get { return previewVariables; } protected set { previewVariables = value; } }

        public virtual void Init()
        {
        }
    }
}
