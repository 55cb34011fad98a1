/*
 * Hub point that opens the upgrade screen when the player interacts with it.
 */
namespace PriroRex
{
    public class ShamanCirclePoint : HubPoint
    {
        protected override void OnInteract() => ServiceLocator.Get<IScreenService>().Show<UpgradeScreen>();
    }
}
