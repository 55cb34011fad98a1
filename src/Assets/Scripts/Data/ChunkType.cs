namespace PriroRex
{
    public enum ChunkType { Floor, Wall, Pillar, WallWithDoor, Obstacle }
}
