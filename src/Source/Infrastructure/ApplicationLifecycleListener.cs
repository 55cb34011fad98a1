/*
 * Keeps one persistent GameObject that saves through the given auto-save service when the app is
 * paused or quits. Ensure creates that object on first use and on every call points it at the
 * latest service.
 */
using UnityEngine;

namespace PriroRex
{
    public class ApplicationLifecycleListener : MonoBehaviour
    {
        private static ApplicationLifecycleListener _instance;

        private AutoSaveService _autoSave;

        /// <summary>
        /// Calling this more than once reuses the existing instance and only swaps in the new
        /// auto-save service.
        /// </summary>
        public static void Ensure(AutoSaveService autoSave)
        {
            // Unity's overloaded null check also treats a destroyed instance as missing, so a new
            // one is created then.
            if (_instance == null)
            {
                var go = new GameObject("ApplicationLifecycleListener");
                _instance = go.AddComponent<ApplicationLifecycleListener>();
                DontDestroyOnLoad(go);
            }
            _instance._autoSave = autoSave;
        }

        private void OnApplicationPause(bool paused)
        {
            // Saves only when the app goes into pause, not when it resumes.
            if (paused)
                _autoSave?.Save();
        }

        private void OnApplicationQuit()
        {
            _autoSave?.Save();
        }
    }
}
