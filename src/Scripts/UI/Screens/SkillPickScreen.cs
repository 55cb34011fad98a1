using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Skill pick modal per categoria. Si iscrive a ISkillService.OnSkillPickRequested:
    /// chi chiama RequestSkillPick passa la categoria attesa, lo screen mostra le opzioni della pool di
    /// quella categoria e il player ne sceglie una. La callback `onComplete` viene invocata alla
    /// chiusura del modal, dopo la scelta.
    /// </summary>
    public class SkillPickScreen : BaseScreen, ISceneRegisterable
    {
        [SerializeField] GameObject panel;
        [SerializeField] SkillCardWidget[] cards;          // 3 card widgets
        System.Action _onComplete;
        ISkillService _skillService;
        PlayerController _player;

        public void RegisterSelf() { ServiceLocator.Get<IScreenService>().Register(this); _skillService = ServiceLocator.Get<ISkillService>(); _skillService.OnSkillPickRequested += OnPickRequested; }
        void OnDestroy() { if (_skillService != null) _skillService.OnSkillPickRequested -= OnPickRequested; }

        void OnPickRequested(RuneCategory category, System.Action onComplete)
        {
            // Unity's overloaded == makes a destroyed screen compare equal to null, so a late
            // event does not touch its panel.
            if (this == null) return;
            // Stored before Show, because Show may call Hide at once on an empty pool, and Hide is
            // what invokes this callback.
            _onComplete = onComplete;
            ServiceLocator.Get<IScreenService>().Show<SkillPickScreen>();
            var options = _skillService.PickForCategory(category);
            Show(options);
        }

        void Show(System.Collections.Generic.List<SkillDef> options)
        {
            // Hide still restores time scale and input and runs the callback, so the caller is
            // never left waiting.
            if (options.Count == 0) { Hide(); return; } // every skill is at max level: nothing to pick
            panel.SetActive(true);
            // Paused until Hide, which always resets the scale to exactly 1, not to an earlier
            // value.
            Time.timeScale = 0f;
            _player = FindObjectOfType<PlayerController>();
            if (_player != null) _player.InputBlocked = true;
            // Cards past the option count are hidden; options past the card count are never shown.
            for (int i = 0; i < cards.Length; i++)
            {
                if (i < options.Count)
                {
                    cards[i].gameObject.SetActive(true);
                    var def = options[i];
                    // A skill not yet active shows level 0.
                    int curLevel = FindRuntime(def)?.Level ?? 0;
                    cards[i].Setup(def, curLevel, OnCardPicked);
                }
                else
                {
                    cards[i].gameObject.SetActive(false);
                }
            }
        }

        void OnCardPicked(SkillDef chosen)
        {
            Sfx.Play(SfxType.SkillPick);
            // Applied before Hide so the completion callback already sees the new skill level.
            _skillService.AddOrLevelUp(chosen);
            Hide();
        }

        void Hide()
        {
            Time.timeScale = 1f;
            if (_player != null) _player.InputBlocked = false;
            panel.SetActive(false);
            // Invoca callback se set. Nullify per evitare double-invoke.
            var cb = _onComplete;
            _onComplete = null;
            cb?.Invoke();
        }

        SkillRuntimeData FindRuntime(SkillDef def)
        {
            foreach (var r in _skillService.ActiveSkills)
                if (r.SkillId == def.name) return r;
            return null;
        }
    }
}
