/*
 * Keeps one registered screen per exact runtime type and shows or hides it by activating its
 * GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriroRex
{
    public class ScreenService : IScreenService
    {
        private readonly Dictionary<Type, BaseScreen> _screens = new();

        /// <summary>
        /// Registering a second screen of the same type replaces the first.
        /// </summary>
        public void Register(BaseScreen screen) => _screens[screen.GetType()] = screen;

        /// <summary>
        /// The lookup uses typeof(T), so T has to match the type the screen was registered under
        /// exactly. An unregistered type logs a warning and returns null.
        /// </summary>
        public T Show<T>() where T : BaseScreen
        {
            if (_screens.TryGetValue(typeof(T), out var screen))
            {
                screen.gameObject.SetActive(true);
                return (T)screen;
            }
            Debug.LogWarning($"[ScreenService] {typeof(T).Name} not registered");
            return null;
        }

        /// <summary>
        /// Hiding an unregistered type does nothing.
        /// </summary>
        public void Hide<T>() where T : BaseScreen
        {
            if (_screens.TryGetValue(typeof(T), out var screen))
                screen.gameObject.SetActive(false);
        }
    }
}
