using UnityEngine;

namespace PriroRex
{
    public class BuiltRoom
    {
        public Room Room;
        public Door[] Doors;
        public Vector3 PlayerSpawn;
    }
}
