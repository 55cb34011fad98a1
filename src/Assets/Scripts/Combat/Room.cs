using UnityEngine;

namespace PriroRex
{
    /// <summary>Root of a built room: the points its waves spawn enemies at.</summary>
    public class Room : MonoBehaviour
    {
        public Transform[] SpawnPoints;
    }
}
