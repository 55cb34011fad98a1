/*
 * Loads scenes by name through SceneManager. The first scene is the dungeon when SaveData holds an
 * active run, or the hub otherwise, so an unfinished run resumes on launch.
 */
using UnityEngine.SceneManagement;

namespace PriroRex
{
    public class SceneService : ISceneService
    {
        public void LoadScene(string sceneName) => SceneManager.LoadScene(sceneName);

        public void LoadInitialScene(SaveData saveData)
        {
            var sceneName = saveData.ActiveRun != null ? "DungeonScene" : "HubScene";
            SceneManager.LoadScene(sceneName);
        }
    }
}
