/*
 * Heads-up display for player health, resource counts, acquired skills and a door prompt. On Start
 * it finds the player-tagged object and subscribes to its health events. It also subscribes to
 * resource and skill changes and draws the initial values. OnDestroy removes those same
 * subscriptions. It does not register with the screen service, and the door prompt is shown or
 * hidden only through its two public methods.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PriroRex
{
    public class HudScreen : BaseScreen
    {
        [SerializeField] private Slider hpSlider;
        [SerializeField] private TextMeshProUGUI oreText;
        [SerializeField] private TextMeshProUGUI memoryText;
        [SerializeField] private TextMeshProUGUI beerText;
	[SerializeField] private TextMeshProUGUI enterDoorPrompt;

        [SerializeField] private SkillSlotWidget[] skillSlots;

        private HealthComponent _playerHealth;
        private IResourceService _resources;
        private ISkillService _skillService;
        private SkillRegistry _skillRegistry;

        private void Start()
        {
            var playerObj = GameObject.FindWithTag("Player");
            // Health tracking is skipped if there is no player-tagged object, no slider or no
            // HealthComponent. Later health refreshes then return early.
            if (playerObj != null && hpSlider != null)
            {
                _playerHealth = playerObj.GetComponent<HealthComponent>();
                if (_playerHealth != null)
                {
                    hpSlider.maxValue = _playerHealth.MaxHp;
                    hpSlider.value = _playerHealth.CurrentHp;

                    _playerHealth.OnHealthChanged += RefreshHpBar;
                    _playerHealth.OnDeath += HandleDeath;
                }
            }

            _resources = ServiceLocator.Get<IResourceService>();
            _resources.OnResourceChanged += UpdateResourceDisplay;
            // The events only report changes, so current values are drawn once here.
            UpdateResourceDisplay(ResourceType.Ore, _resources.Get(ResourceType.Ore));
            UpdateResourceDisplay(ResourceType.AncestralMemory, _resources.Get(ResourceType.AncestralMemory));
            UpdateResourceDisplay(ResourceType.Beer, _resources.Get(ResourceType.Beer));

            _skillService = ServiceLocator.Get<ISkillService>();
            // The registry is fetched to turn stored skill ids back into definitions for the
            // slots.
            _skillRegistry = ServiceLocator.Get<SkillRegistry>();
            _skillService.OnSkillChanged += HandleSkillChanged;
            RefreshSkillSlots();

	    if (enterDoorPrompt != null)
	    {
		// Localized once at start and hidden until a door prompt is requested.
		enterDoorPrompt.text = ServiceLocator.Get<ILocalizationService>().Get("hud.enter_any_door");
		enterDoorPrompt.gameObject.SetActive(false);
	    }
        }

        public void ShowEnterDoorPrompt()
        {
            if (enterDoorPrompt != null)
                enterDoorPrompt.gameObject.SetActive(true);
        }

        public void HideEnterDoorPrompt()
        {
            if (enterDoorPrompt != null)
                enterDoorPrompt.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // Each unsubscribe mirrors one made in Start, guarded by the same null checks.
            if (_playerHealth != null)
            {
                _playerHealth.OnHealthChanged -= RefreshHpBar;
                _playerHealth.OnDeath -= HandleDeath;
            }
            if (_resources != null) _resources.OnResourceChanged -= UpdateResourceDisplay;
            if (_skillService != null) _skillService.OnSkillChanged -= HandleSkillChanged;
        }

        private void HandleDeath()
        {
            if (hpSlider == null) return;
            // Death forces the bar to zero whatever current HP reports.
            hpSlider.value = 0;
        }

        private void RefreshHpBar()
        {
            if (_playerHealth == null || hpSlider == null) return;
            // The maximum is reread on every change, so a changed max HP resizes the bar.
            hpSlider.maxValue = _playerHealth.MaxHp;
            hpSlider.value = _playerHealth.CurrentHp;
        }

        private void UpdateResourceDisplay(ResourceType type, int amount)
        {
            if (type == ResourceType.Ore && oreText != null)
                oreText.text = $"{amount}";
            else if (type == ResourceType.AncestralMemory && memoryText != null)
                memoryText.text = $"{amount}";
            else if (type == ResourceType.Beer && beerText != null)
            {
                beerText.text = $"{amount}";
                // The beer count is hidden while the player has none.
                beerText.gameObject.SetActive(amount > 0);
            }
        }

        /// <summary>
        /// The changed skill and level are ignored, and every slot is redrawn from the active list.
        /// </summary>
        private void HandleSkillChanged(SkillDef _, int __)
        {
            RefreshSkillSlots();
        }

        private void RefreshSkillSlots()
        {
            if (skillSlots == null || skillSlots.Length == 0) return;

            IReadOnlyList<SkillRuntimeData> active = _skillService.ActiveSkills;

            // Slots follow the order of ActiveSkills. Example: 2 active skills and 4 slots fill
            // slots 0 and 1 and clear 2 and 3.
            for (int i = 0; i < skillSlots.Length; i++)
            {
                if (skillSlots[i] == null) continue;

                if (i < active.Count)
                {
                    // A skill whose id is not in the registry leaves its slot cleared.
                    SkillDef def = _skillRegistry.Find(active[i].SkillId);
                    if (def != null)
                        skillSlots[i].SetSkill(def, active[i].Level);
                    else
                        skillSlots[i].Clear();
                }
                else
                {
                    skillSlots[i].Clear();
                }
            }
        }
    }
}
