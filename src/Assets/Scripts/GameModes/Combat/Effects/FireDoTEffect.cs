/*
 * Burn status effect. Tick adds frame time, and ConsumeTick pays out damagePerSecond once per full
 * second accumulated. The effect expires after duration. StatusEffectProcessor calls ConsumeTick
 * every frame and applies the result as fire damage.
 */
using UnityEngine;

namespace PriroRex
{
    public class FireDoTEffect : IStatusEffect
    {
        private readonly float _damagePerSecond;
        private readonly float _duration;
        private readonly GameObject _vfx;
        private float _elapsed;
        private float _tickAccum;
        private GameObject _burnLightGo;

        public bool IsExpired => _elapsed >= _duration;

        public FireDoTEffect(float damagePerSecond, float duration, GameObject vfx = null)
        {
            _damagePerSecond = damagePerSecond;
            _duration = duration;
            _vfx = vfx;
        }

        public void OnApply(EnemyController enemy)
        {
            _elapsed = 0f;
            _tickAccum = 0f;
            // Juice: flickering burn light. Parented to the enemy so it follows; destroyed with
            // the effect in OnRemove. All-code — no scene/prefab asset edits needed.
            _burnLightGo = new GameObject("BurnLight");
            _burnLightGo.transform.SetParent(enemy.transform, false);
            var l = _burnLightGo.AddComponent<Light>();
            l.type = LightType.Point;
            l.color = new Color(1f, 0.42f, 0.08f);
            l.range = 4f;
            l.intensity = 2.2f;
            _burnLightGo.AddComponent<BurnLightFlicker>();
        }

        public void Tick(float deltaTime)
        {
            _elapsed += deltaTime;
            _tickAccum += deltaTime;
        }

        public float ConsumeTick()
        {
            // Damage comes in whole-second chunks. At 5 per second over 2.5 s, hits land at 1 s
            // and 2 s for 10 total, and the last half second pays nothing. A long frame leaves the
            // excess in the accumulator for later calls.
            if (_tickAccum < 1f) return 0f;
            _tickAccum -= 1f;
            return _damagePerSecond;
        }

        public void OnRemove(EnemyController enemy)
        {
            // _vfx is not created by this class; it is whatever object was passed to the
            // constructor, and it is destroyed here with the light.
            if (_vfx != null) Object.Destroy(_vfx);
            if (_burnLightGo != null) Object.Destroy(_burnLightGo);
        }
    }
}
