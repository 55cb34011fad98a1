namespace PriroRex
{
    public interface IDialogueService
    {
        int GetBeerCount(string npcId);
        string GetDialogue(string npcId);
        bool CanGiveBeer(string npcId);
        void GiveBeer(string npcId);
    }
}
