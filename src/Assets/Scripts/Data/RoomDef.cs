/*
 * Asset for one room template: the chunks for floor, walls, corners, doorways and obstacles, the
 * enemy waves it runs, an optional rune reward, and limits on size, shape, obstacle density and
 * door count.
 */
using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(fileName = "RoomDef", menuName = "Game/Room Def")]
    public class RoomDef : ScriptableObject
    {
        [Header("Chunks")]
        public RoomChunkDef[] FloorChunks;
        public RoomChunkDef WallChunk;          // plain wall (perimeter)
        public RoomChunkDef PillarChunk;        // wall corner
        public RoomChunkDef WallWithDoorChunk;  // wall cell with a doorway
        public RoomChunkDef[] ObstacleChunks;   // interior cover (columns, crates)

        [Header("Waves")]
        public WaveConfig[] Waves;

        [Header("Reward")]
        public bool HasRuneReward;
        public RuneCategory RuneCategory;

        [Header("Shape")]
        public Vector2Int MinRoomSizeInCells = new Vector2Int(7, 7);
        public Vector2Int MaxRoomSizeInCells = new Vector2Int(9, 9);
        public float CellSize = 4f;
        public ShapeType[] AllowedShapes = { ShapeType.Rect, ShapeType.CornerCut, ShapeType.UShape, ShapeType.OShape };

        [Header("Layout")]
        [Range(0f, 0.3f)]
        public float ObstacleDensity = 0.15f;
        public int DoorCount = 2;               // 2 по умолчанию, отдельные комнаты — 3
    }
}
