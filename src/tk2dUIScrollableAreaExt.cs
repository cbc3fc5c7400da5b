namespace Cerulean.ExtensionMethods
{
    public static class tk2dUIScrollableAreaExt
    {
        // Scrolls to a fraction of the content, 0 (start) .. 1 (end).
        public static void ScrollTo(this tk2dUIScrollableArea area, float percent)
        {
            area.Value = percent;
        }
    }
}
