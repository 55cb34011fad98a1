/*
 * Plays footstep sounds at a fixed interval while the object moves faster than a threshold. Speed
 * comes from an enabled NavMeshAgent, or otherwise from the Rigidbody's horizontal velocity.
 * Volume fades linearly with distance from the object tagged "Player".
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class FootstepEmitter : MonoBehaviour
    {
        [SerializeField] private float interval = 0.4f;
        [SerializeField] private float speedThreshold = 0.4f;

        [Tooltip("Дистанция полного затухания шагов. 0 = слышно всегда (для игрока). " +
                 "Для врагов оставить >0: чем дальше от игрока, тем тише; за пределом — тишина.")]
        [SerializeField] private float maxAudibleDistance = 12f;

        private NavMeshAgent _agent;
        private Rigidbody _rb;
        private Transform _player;
        private float _timer;

        private void Awake()
        {
            _agent = GetComponent<NavMeshAgent>();
            _rb = GetComponent<Rigidbody>();
        }

        private void Update()
        {
            if (CurrentSpeed() < speedThreshold)
            {
                // Resetting to zero makes the first step after a stop play on the next moving
                // frame.
                _timer = 0f;
                return;
            }

            _timer -= Time.deltaTime;
            if (_timer > 0f)
                return;

            _timer = interval;
            Sfx.Play(SfxType.Footstep, VolumeByDistance());
        }

        private float VolumeByDistance()
        {
            if (maxAudibleDistance <= 0f)
                return 1f;

            if (_player == null)
            {
                // The player is found on first need and cached. If none is found, the step plays
                // at full volume and the search repeats on the next step.
                var go = GameObject.FindWithTag("Player");
                if (go == null)
                    return 1f;
                _player = go.transform;
            }

            float dist = Vector3.Distance(transform.position, _player.position);
            // Linear fade: with a range of 12, a distance of 3 gives 0.75, and 12 or more gives 0.
            return Mathf.Clamp01(1f - dist / maxAudibleDistance);
        }

        private float CurrentSpeed()
        {
            if (_agent != null && _agent.enabled)
                return _agent.velocity.magnitude;
            if (_rb != null)
            {
                Vector3 v = _rb.linearVelocity;
                // Vertical speed is dropped, so falling alone does not trigger steps.
                v.y = 0f;
                return v.magnitude;
            }
            return 0f;
        }
    }
}
