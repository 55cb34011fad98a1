namespace PriroRex
{
    // Порядок = индекс цвета в SkillSlotWidget.CategoryColors.
    public enum RuneCategory { Fire, Lightning, Earth, Might }
}
