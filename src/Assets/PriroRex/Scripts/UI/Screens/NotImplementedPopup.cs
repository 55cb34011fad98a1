/*
 * Placeholder popup registered with the screen service. Its close button hides it again through
 * that same service.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroRex
{
    public class NotImplementedPopup : BaseScreen, ISceneRegisterable
    {
        [SerializeField] private Button closeButton;

        public void RegisterSelf()
        {
            ServiceLocator.Get<IScreenService>().Register(this);
        }

        private void Awake()
        {
            closeButton.onClick.AddListener(OnClose);
        }

        private void OnClose()
        {
            ServiceLocator.Get<IScreenService>().Hide<NotImplementedPopup>();
        }

        private void OnDestroy()
        {
            closeButton.onClick.RemoveListener(OnClose);
        }
    }
}
