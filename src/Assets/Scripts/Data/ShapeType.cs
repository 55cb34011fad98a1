namespace PriroRex
{
    public enum ShapeType { Rect, CornerCut, UShape, OShape }
}
