/*
 * Asset pairing a chunk prefab with its ChunkType, the building block RoomDef refers to.
 */
using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(fileName = "RoomChunkDef", menuName = "Game/Room Chunk Def")]
    public class RoomChunkDef : ScriptableObject
    {
        public GameObject Prefab;
        public ChunkType Type;
    }
}
