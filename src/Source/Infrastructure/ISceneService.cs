/*
 * Contract for loading scenes by name or from saved data.
 */
namespace PriroRex
{
    public interface ISceneService
    {
        void LoadScene(string sceneName);
        void LoadInitialScene(SaveData saveData);
    }
}
