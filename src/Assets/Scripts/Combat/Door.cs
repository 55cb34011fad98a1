/*
 * Blocks passage with a collider until opened. While open, it reports the player entering its
 * trigger through OnPlayerEntered. SetRewardCategory records the rune category offered and creates
 * a hidden rune model at the spawn point. Open and Close switch that model on and off together
 * with the blocker.
 */
using System;
using UnityEngine;

namespace PriroRex
{
    public class Door : MonoBehaviour
    {
        [SerializeField] private Collider doorBlocker;
        [SerializeField] private Transform runeSpawnPoint;

        public RuneCategory RewardCategory { get; private set; }

        private bool _open;
        private GameObject _runeVisual;

        public event Action<Door> OnPlayerEntered;

        private void Awake() {}

        public void SetRewardCategory(RuneCategory cat, GameObject runePrefab)
        {
            RewardCategory = cat;
            // The rune model is created only when both the spawn point and the prefab are set. It
            // starts hidden and appears on Open.
            if (runeSpawnPoint != null && runePrefab != null)
            {
                _runeVisual = Instantiate(runePrefab, runeSpawnPoint);
                _runeVisual.transform.localPosition = Vector3.zero;
                _runeVisual.SetActive(false);
            }
        }

        public void Close()
        {
            doorBlocker.enabled = true;
            _open = false;
            if (_runeVisual != null) _runeVisual.SetActive(false);
        }

        public void Open()
        {
            doorBlocker.enabled = false;
            _open = true;
            if (_runeVisual != null) _runeVisual.SetActive(true);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Entering while the door is closed is ignored, so the event fires only after Open.
            if (!_open) return;
            if (!other.CompareTag("Player")) return;
            OnPlayerEntered?.Invoke(this);
        }
    }
}
