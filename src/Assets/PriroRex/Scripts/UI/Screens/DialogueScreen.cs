/*
 * A talk screen for an NPC that shows the localized name, the current dialogue line and the
 * portrait, and lets the player give one beer. Opening pauses time and blocks player input, and
 * closing restores both. Init supplies the NPC; until it is called, Refresh does nothing. Giving
 * beer spends the resource, records it with the dialogue service, rechecks weapon unlocks, saves
 * and then redraws.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PriroRex
{
    public class DialogueScreen : BaseScreen, ISceneRegisterable
    {
        [SerializeField] private Image portrait;
        [SerializeField] private TMP_Text npcNameText;
        [SerializeField] private TMP_Text dialogueText;
        [SerializeField] private Button giveBeerButton;
        [SerializeField] private Button closeButton;

        private NpcDef _currentNpc;
        private IDialogueService _dialogue;
        private ILocalizationService _loc;
        private IResourceService _resources;

        private PlayerController _player;
        /// <summary>
        /// Guards OnDisable, so time scale and input are reset only when the screen was actually
        /// opened, not on the hide done in Awake.
        /// </summary>
        private bool _active;

        public void RegisterSelf()
        {
            ServiceLocator.Get<IScreenService>().Register(this);
        }

        private void Awake()
        {
            giveBeerButton.onClick.AddListener(OnGiveBeer);
            closeButton.onClick.AddListener(OnClose);
            _dialogue = ServiceLocator.Get<IDialogueService>();
            _loc = ServiceLocator.Get<ILocalizationService>();
            _resources = ServiceLocator.Get<IResourceService>();
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            _active = true;
            Time.timeScale = 0f;
            _player = Object.FindObjectOfType<PlayerController>();
            if (_player != null) _player.InputBlocked = true;
        }

        private void OnDisable()
        {
            if (!_active) return;
            _active = false;
            Time.timeScale = 1f;
            if (_player != null) _player.InputBlocked = false;
        }

        public void Init(NpcDef npcDef)
        {
            _currentNpc = npcDef;
            Refresh();
        }

        private void Refresh()
        {
            if (_currentNpc == null) return;
            npcNameText.text = _loc.Get(_currentNpc.nameKey);
            // The dialogue service returns a localization key, which is then resolved to display
            // text.
            dialogueText.text = _loc.Get(_dialogue.GetDialogue(_currentNpc.npcId));
            portrait.sprite = _currentNpc.portrait;
            // The image is hidden when the NPC has no portrait.
            portrait.enabled = _currentNpc.portrait != null;

            bool canGive = _dialogue.CanGiveBeer(_currentNpc.npcId);
            bool hasBeer = _resources.Get(ResourceType.Beer) > 0;
            // The button appears only when the NPC accepts beer now and at least one beer is held.
            giveBeerButton.gameObject.SetActive(canGive && hasBeer);
        }

        private void OnGiveBeer()
        {
            _resources.Spend(ResourceType.Beer, 1);
            _dialogue.GiveBeer(_currentNpc.npcId);
            // Unlocks are reconciled after the beer is recorded, so the new count can unlock the
            // NPC's weapon before the save is written.
            ServiceLocator.Get<IWeaponService>().ReconcileUnlocks();
            ServiceLocator.Get<ISaveService>().Save();
            // Redraws so the button hides once beer runs out or the NPC stops accepting it.
            Refresh();
        }

        private void OnClose()
        {
            ServiceLocator.Get<IScreenService>().Hide<DialogueScreen>();
        }

        private void OnDestroy()
        {
            giveBeerButton.onClick.RemoveListener(OnGiveBeer);
            closeButton.onClick.RemoveListener(OnClose);
        }
    }
}
