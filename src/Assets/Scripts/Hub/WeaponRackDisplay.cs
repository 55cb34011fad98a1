/*
 * Shows or hides a weapon model on the rack depending on whether the weapon service reports this
 * weapon id as unlocked. It checks once in Start and again each time the unlocks change.
 */
using UnityEngine;

namespace PriroRex
{
    public class WeaponRackDisplay : MonoBehaviour
    {
        [SerializeField] private string weaponId;
        [SerializeField] private GameObject weaponModel;

        private IWeaponService _weapons;

        /// <summary>
        /// The service is looked up in Start, not Awake, and Refresh runs once right away so the
        /// model matches the state at load time.
        /// </summary>
        private void Start()
        {
            _weapons = ServiceLocator.Get<IWeaponService>();
            _weapons.OnUnlocksChanged += Refresh;
            Refresh();
        }

        /// <summary>
        /// The null check covers an object destroyed before Start ran, when nothing was subscribed.
        /// </summary>
        private void OnDestroy()
        {
            if (_weapons != null)
                _weapons.OnUnlocksChanged -= Refresh;
        }

        private void Refresh()
        {
            if (weaponModel != null)
                weaponModel.SetActive(_weapons.IsUnlocked(weaponId));
        }
    }
}
