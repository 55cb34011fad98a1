/*
 * Hub point that opens the dialogue screen and passes it this point's NPC definition.
 */
using UnityEngine;

namespace PriroRex
{
    public class NpcPoint : HubPoint
    {
        [SerializeField] private NpcDef npcDef;

        protected override void OnInteract()
        {
            // Show returns null when the screen is not registered, and the null-conditional then
            // skips Init.
            ServiceLocator.Get<IScreenService>().Show<DialogueScreen>()
                ?.Init(npcDef);
        }
    }
}
