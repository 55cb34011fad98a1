/*
 * Pauses the game and blocks player input while the upgrade screen is enabled, and restores both
 * on disable. Each row is refreshed every time the screen is shown, so levels and costs match
 * current progression. Rows get their services once in Awake. The close button hides the screen
 * through the screen service.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroRex
{
    /// <summary>
    /// UpgradeScreen: una riga per upgrade. Tech pattern: BaseScreen + RegisterSelf +
    /// listener sul bottone di chiusura + pausa (Time.timeScale) e InputBlocked mentre è attivo.
    /// </summary>
    public class UpgradeScreen : BaseScreen, ISceneRegisterable
    {
        [SerializeField] UpgradeRowWidget[] rows;
        [SerializeField] Button closeButton;

        PlayerController _player;
        bool _active;

        public void RegisterSelf() => ServiceLocator.Get<IScreenService>().Register(this);

        void Awake()
        {
            closeButton.onClick.AddListener(OnClose);
            var prog = ServiceLocator.Get<IProgressionService>();
            var loc = ServiceLocator.Get<ILocalizationService>();
            foreach (var row in rows) row.Init(prog, loc);
        }

        void OnEnable()
        {
            _active = true;
            Time.timeScale = 0f;
            _player = FindObjectOfType<PlayerController>();
            if (_player != null) _player.InputBlocked = true;
            foreach (var row in rows) row.Refresh();
        }

        void OnDisable()
        {
            // Undoes only what OnEnable set. Clearing the flag keeps a second disable from
            // resetting the time scale again.
            if (!_active) return;
            _active = false;
            Time.timeScale = 1f;
            if (_player != null) _player.InputBlocked = false;
        }

        void OnClose() => ServiceLocator.Get<IScreenService>().Hide<UpgradeScreen>();
        void OnDestroy() => closeButton.onClick.RemoveListener(OnClose);
    }
}
