/*
 * Process-wide registry mapping a type to one service instance. Bootstrap fills it, and any code
 * reads it through Get or TryGet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriroRex
{
    public static class ServiceLocator
    {
        /// <summary>
        /// Keys are the generic T at the call site, not the runtime type, so
        /// Register(skillRegistry) is stored under SkillRegistry and must be fetched as
        /// Get&lt;SkillRegistry&gt;().
        /// </summary>
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static void Register<T>(T service) where T : class
        {
            if (_services.ContainsKey(typeof(T)))
                Debug.LogWarning($"ServiceLocator: overwriting existing registration for {typeof(T).Name}");

            // A second Register for the same T replaces the first after the warning, and a null
            // service is stored as null.
            _services[typeof(T)] = service;
        }

        public static T Get<T>() where T : class
        {
            if (_services.TryGetValue(typeof(T), out var service))
                return (T)service;

            // Get throws for an unregistered type, so use TryGet where absence is an expected
            // case.
            throw new Exception($"Service {typeof(T).Name} not registered");
        }

        public static bool TryGet<T>(out T service) where T : class
        {
            if (_services.TryGetValue(typeof(T), out var val))
            {
                service = (T)val;
                return true;
            }
            service = null;
            return false;
        }

        public static void Clear() => _services.Clear();
    }
}
