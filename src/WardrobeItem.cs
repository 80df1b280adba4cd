using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Security
{
    /// <summary>
    /// A wardrobe item button: a toggle of its category's group that selects the item.
    /// </summary>
    public class WardrobeItem : MonoBehaviour
    {
        [Inject]
        private PlayerData player;

        [SerializeField]
        private Toggle toggle;

        /// <summary>
        /// newNotification is the "new item" flag of the item's category. Turning the toggle on
        /// selects the item (SelectedItemData) and clears the flag.
        /// </summary>
        public void SetupItem(EquippableItemData item, ToggleGroup toggleGroup, ReactiveProperty<bool> newNotification)
        {
            toggle.isOn = false;
            toggle.group = toggleGroup;
            toggle.onValueChanged.AsObservable()
                .Where(isOn => isOn)
                .Subscribe(_ =>
                {
                    player.Avatar.SelectedItemData.Value = item;
                    newNotification.Value = false;
                })
                .AddTo(this);
        }
    }
}
