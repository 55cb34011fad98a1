/*
 * A help screen that pauses time and blocks player input while open. A player preference flag, set
 * by the don't-show button and saved at once, makes every later opening close itself immediately.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroRex
{
    public class OnboardingScreen : BaseScreen, ISceneRegisterable
    {
        private const string PrefKey = "onboarding_dismissed";

        [SerializeField] private Button okButton;
        [SerializeField] private Button dontShowButton;

        private PlayerController _player;
        private bool _active;

        public void RegisterSelf()
        {
            ServiceLocator.Get<IScreenService>().Register(this);
        }

        private void Awake()
        {
            okButton.onClick.AddListener(OnOk);
            dontShowButton.onClick.AddListener(OnDontShow);
        }

        private void OnEnable()
        {
            // Once dismissed for good, the screen deactivates before Open runs, so time and input
            // are never touched.
            if (PlayerPrefs.GetInt(PrefKey, 0) == 1)
            {
                gameObject.SetActive(false);
                return;
            }
            Open();
        }

        private void Open()
        {
            _active = true;
            Time.timeScale = 0f;
            _player = Object.FindObjectOfType<PlayerController>();
            if (_player != null) _player.InputBlocked = true;
        }

        /// <summary>
        /// Restores time and input directly, since this screen has no OnDisable to do it.
        /// </summary>
        private void Close()
        {
            _active = false;
            Time.timeScale = 1f;
            if (_player != null) _player.InputBlocked = false;
            gameObject.SetActive(false);
        }

        private void OnOk()
        {
            Close();
        }

        private void OnDontShow()
        {
            PlayerPrefs.SetInt(PrefKey, 1);
            PlayerPrefs.Save();
            Close();
        }

        private void OnDestroy()
        {
            okButton.onClick.RemoveListener(OnOk);
            dontShowButton.onClick.RemoveListener(OnDontShow);
            // If the screen is destroyed while open, game time is resumed.
            if (_active) Time.timeScale = 1f;
        }
    }
}
