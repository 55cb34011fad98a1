/*
 * Generates a room from a RoomDef and returns the created Room, the Door components inside the
 * door wall pieces, and the player's spawn position. Floor cells come from Shape. Walls, pillars
 * and doors are found from how grid cells touch the floor. The remaining floor cells are split
 * between obstacles and up to six spawn points. Each random choice draws from the one rng in a
 * fixed sequence, so reordering the steps changes the room built for a given seed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PriroRex
{
    public class BuiltRoom
    {
        public Room Room;
        public Door[] Doors;
        public Vector3 PlayerSpawn;
    }

    /// <summary>
    /// Builds a room from its RoomDef on a cell grid: floor in one of the allowed shapes, walls around it
    /// with pillars at the corners, doors in the far half, obstacles outside the entry's clear zone and
    /// the enemy spawn points. The same rng (dungeon seed + room index) gives the same room.
    /// </summary>
    public static class RoomBuilder
    {
        private const int SpawnPointCount = 6;
        /// <summary>
        /// Order matters: the first side with a floor neighbour, checked up, down, right, left,
        /// becomes the wall's inward direction.
        /// </summary>
        private static readonly Vector2Int[] Sides = { new(0, 1), new(0, -1), new(1, 0), new(-1, 0) };

        public static BuiltRoom Build(RoomDef def, SeededRng rng, float spawnClearRadiusCells)
        {
            int w = rng.Range(def.MinRoomSizeInCells.x, def.MaxRoomSizeInCells.x + 1);
            int h = rng.Range(def.MinRoomSizeInCells.y, def.MaxRoomSizeInCells.y + 1);
            var floor = Shape(rng.Pick(def.AllowedShapes), w, h);
            // The entry is one row in from the bottom edge, centred: width 7 gives cell (3, 1).
            var entry = new Vector2Int(w / 2, 1);

            var root = new GameObject($"Room_{def.name}");
            var room = root.AddComponent<Room>();
            // Centres the grid on the room origin. With width 7 and cell size 2, x = 0 maps to -6
            // and x = 6 to +6.
            Vector3 Pos(Vector2Int c) => new Vector3((c.x - (w - 1) / 2f) * def.CellSize, 0f, (c.y - (h - 1) / 2f) * def.CellSize);
            // Returns null when the chunk or its prefab is missing; callers check for that.
            GameObject Place(RoomChunkDef chunk, Vector2Int c, Quaternion rot) =>
                chunk != null && chunk.Prefab != null ? Object.Instantiate(chunk.Prefab, Pos(c), rot, root.transform) : null;

            foreach (var c in floor)
                Place(rng.Pick(def.FloorChunks), c, Quaternion.identity);

            // Walls stand on the cells that touch the floor by a side; pillars on those that touch it only by a corner.
            var walls = new List<(Vector2Int cell, Vector2Int inward)>();
            // The scan reaches one cell past the grid on each side so the outer ring of walls is
            // covered. Holes inside O and U shapes are covered too.
            for (int x = -1; x <= w; x++)
                for (int z = -1; z <= h; z++)
                {
                    var c = new Vector2Int(x, z);
                    if (floor.Contains(c)) continue;
                    var side = Sides.FirstOrDefault(s => floor.Contains(new Vector2Int(x + s.x, z + s.y)));
                    // The default (0, 0) equals no Sides entry, so it means no floor cell touches
                    // this cell by a side.
                    if (side != default)
                        walls.Add((c, side));
                    else if (floor.Any(f => Mathf.Abs(f.x - x) == 1 && Mathf.Abs(f.y - z) == 1))
                        Place(def.PillarChunk, c, Quaternion.identity);
                }

            // Door candidates are only walls in the upper half (z ≥ h/2), away from the entry row.
            var candidates = walls.Where(wl => wl.cell.y >= h / 2).ToList();
            rng.Shuffle(candidates);
            var doorCells = new List<Vector2Int>();
            foreach (var wl in candidates)
                if (doorCells.Count < def.DoorCount && doorCells.All(d => CellDistance(d, wl.cell) > 2f))
                    doorCells.Add(wl.cell);

            var doors = new List<Door>();
            foreach (var (cell, inward) in walls)
            {
                bool isDoor = doorCells.Contains(cell);
                var chunk = Place(isDoor ? def.WallWithDoorChunk : def.WallChunk, cell, Quaternion.LookRotation(new Vector3(inward.x, 0f, inward.y)));
                if (isDoor && chunk != null)
                    doors.Add(chunk.GetComponentInChildren<Door>());
            }

            var free = new List<Vector2Int>();
            foreach (var c in floor)
            {
                // Floor within the clear radius of the entry gets neither an obstacle nor a spawn
                // point.
                if (CellDistance(c, entry) <= spawnClearRadiusCells) continue;
                // Door cells lie outside the floor, so this catches floor cells directly in front
                // of a door.
                bool doorway = doorCells.Any(d => CellDistance(d, c) <= 1f);
                // rng.Value is drawn only when the earlier checks pass, which affects every later
                // draw.
                if (!doorway && def.ObstacleChunks.Length > 0 && rng.Value < def.ObstacleDensity)
                    Place(rng.Pick(def.ObstacleChunks), c, Quaternion.identity);
                else
                    free.Add(c);
            }

            rng.Shuffle(free);
            // Up to six spawn points, fewer when there are not enough free cells.
            room.SpawnPoints = free.Take(SpawnPointCount).Select(c =>
            {
                var point = new GameObject("SpawnPoint").transform;
                point.SetParent(root.transform, false);
                point.position = Pos(c);
                return point;
            }).ToArray();

            return new BuiltRoom { Room = room, Doors = doors.ToArray(), PlayerSpawn = Pos(entry) };
        }

        private static float CellDistance(Vector2Int a, Vector2Int b) =>
            Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        private static HashSet<Vector2Int> Shape(ShapeType shape, int w, int h)
        {
            // The cut is a quarter of the shorter side, at least 1: 8 × 10 gives 2.
            int cut = Mathf.Max(1, Mathf.Min(w, h) / 4);
            var cells = new HashSet<Vector2Int>();
            for (int x = 0; x < w; x++)
                for (int z = 0; z < h; z++)
                {
                    bool inside = shape switch
                    {
                        ShapeType.CornerCut => !((x < cut || x >= w - cut) && (z < cut || z >= h - cut)),
                        ShapeType.UShape => !(x >= w / 3 && x < w - w / 3 && z >= h / 2),
                        ShapeType.OShape => !(x > cut && x < w - cut - 1 && z > cut && z < h - cut - 1),
                        _ => true,
                    };
                    if (inside) cells.Add(new Vector2Int(x, z));
                }
            return cells;
        }
    }
}
