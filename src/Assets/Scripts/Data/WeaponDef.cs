/*
 * Asset for one weapon: id, text keys, animator override and base damage. It also holds arsenal
 * display data: icon, stat and special text keys, the giving NPC's id, and an unlock phase that
 * defaults to 3.
 */
using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(menuName = "Game/WeaponDef")]
    public class WeaponDef : ScriptableObject
    {
        public string WeaponId;
        public string nameKey;
        public string descKey;
        public AnimatorOverrideController AnimatorOverride;
        public float Damage = 20f;

        [Header("Arsenal display")]
        public Sprite icon;
        public string statLineKey;
        public string specialDescKey;
        public string giverNpcId;
        public int unlockPhase = 3;
    }
}
