/*
 * Inspector-edited asset holding one enemy type's base stats, AI ranges, melee timing, death
 * delay, loot drops and prefab.
 */
using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(fileName = "EnemyDef", menuName = "Game/Enemy Def")]
    public class EnemyDef : ScriptableObject
    {
        [Header("Base Stats")]
        public string EnemyId;   // ключ поведения (см. EnemyFactory.BehaviorMap), не имя префаба
        public int MaxHp = 50;
        public float Damage = 10f;
        /// <summary>
        /// BomberBehavior sets the agent speed to this in Chase and Attack and to 40% of it on
        /// patrol, so the default 3 gives 1.2.
        /// </summary>
        public float MoveSpeed = 3f;

        [Header("AI")]
        public float DetectionRange = 8f;
        public float AttackRange = 1.5f;
        /// <summary>
        /// BomberBehavior also reads this as the seconds between bomb throws.
        /// </summary>
        public float AttackCooldown = 1.5f;
        public float PatrolRadius = 4f;

        [Header("Melee Attack Tuning")]
        [Tooltip("Задержка перед первым ударом при входе в Attack (окно уклонения). 0 = бьёт мгновенно.")]
        public float AttackWindup = 0f; // 0 = instant (legacy); >0 = window to dodge
        [Tooltip("Радиус зоны попадания ближнего удара. 0 = использовать AttackRange.")]
        public float AttackHitRadius = 0f; // 0 = use AttackRange

        [Header("Death")]
        public float DeathDelay = 2f;

        [Header("Loot")]
        public int OreDrop = 1;
        public int MemoryDrop = 5;

        [Header("Prefab")]
        public GameObject Prefab;
    }
}
