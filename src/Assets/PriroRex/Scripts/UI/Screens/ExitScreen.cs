/*
 * A confirmation screen whose button quits the application. Application.Quit has no effect in the
 * editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroRex
{
    public class ExitScreen : BaseScreen, ISceneRegisterable
    {
        [SerializeField] private Button confirmButton;

        public void RegisterSelf()
        {
            ServiceLocator.Get<IScreenService>().Register(this);
        }

        private void Awake()
        {
            confirmButton.onClick.AddListener(OnExitConfirmed);
        }

        private void OnDestroy()
        {
            confirmButton.onClick.RemoveListener(OnExitConfirmed);
        }

        private void OnExitConfirmed()
        {
            Application.Quit();
        }
    }
}
