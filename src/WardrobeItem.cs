using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Security
{
    /// <summary>
    /// A wardrobe item button: a toggle of its category's group that selects the item.
    /// </summary>
    public class WardrobeItem : MonoBehaviour
    {
        /// <summary>
        /// newNotification is the "new item" flag of the item's category.
        /// </summary>
        public void SetupItem(EquippableItemData item, ToggleGroup toggleGroup, ReactiveProperty<bool> newNotification)
        {
        }
    }
}
