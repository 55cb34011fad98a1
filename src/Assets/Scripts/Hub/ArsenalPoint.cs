namespace PriroRex
{
    /// <summary>Hub arsenal point: opens the equip screen.</summary>
    public class ArsenalPoint : HubPoint
    {
        protected override void OnInteract()
        {
            // Opens the arsenal screen through the registered IScreenService.
            ServiceLocator.Get<IScreenService>().Show<ArsenalScreen>();
        }
    }
}
