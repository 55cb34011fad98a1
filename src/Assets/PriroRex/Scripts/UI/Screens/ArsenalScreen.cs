/*
 * A pausing screen that lists weapons in fixed slots along with their unlock state. While enabled
 * it stops game time and blocks player input, and it restores both on disable. The equip button
 * opens the not-implemented popup, and close hides the screen through the screen service.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PriroRex
{
    public class ArsenalScreen : BaseScreen, ISceneRegisterable
    {
        [SerializeField] private WeaponSlotWidget[] slots;
        [SerializeField] private Button equipButton;
        [SerializeField] private Button closeButton;

        private IWeaponService _weapons;
        private ILocalizationService _loc;
        private PlayerController _player;
        /// <summary>
        /// Set on enable, so OnDisable restores time scale and input only after the screen has
        /// actually opened.
        /// </summary>
        private bool _active;

        public void RegisterSelf()
        {
            ServiceLocator.Get<IScreenService>().Register(this);
        }

        private void Awake()
        {
            _weapons = ServiceLocator.Get<IWeaponService>();
            _loc = ServiceLocator.Get<ILocalizationService>();
            equipButton.onClick.AddListener(OnEquip);
            closeButton.onClick.AddListener(OnClose);
        }

        private void OnEnable()
        {
            _active = true;
            Time.timeScale = 0f;
            // The player is looked up again on each opening rather than cached across openings.
            _player = Object.FindObjectOfType<PlayerController>();
            if (_player != null) _player.InputBlocked = true;
            Refresh();
        }

        private void OnDisable()
        {
            if (!_active) return;
            _active = false;
            Time.timeScale = 1f;
            if (_player != null) _player.InputBlocked = false;
        }

        private void Refresh()
        {
            IReadOnlyList<WeaponDef> all = _weapons.AllWeapons;
            // Slots beyond the weapon count are hidden, and weapons beyond the slot count are not
            // shown. Example: 4 slots and 3 weapons leave slot 3 inactive.
            for (int i = 0; i < slots.Length; i++)
            {
                bool hasDef = i < all.Count;
                slots[i].gameObject.SetActive(hasDef);
                if (!hasDef) continue;
                bool unlocked = _weapons.IsUnlocked(all[i].WeaponId);
                slots[i].Bind(all[i], unlocked, _loc);
            }
        }

        private void OnEquip()
        {
            ServiceLocator.Get<IScreenService>().Show<NotImplementedPopup>();
        }

        private void OnClose()
        {
            ServiceLocator.Get<IScreenService>().Hide<ArsenalScreen>();
        }

        private void OnDestroy()
        {
            equipButton.onClick.RemoveListener(OnEquip);
            closeButton.onClick.RemoveListener(OnClose);
        }
    }
}
