namespace SCHEMA
{
    /// <summary>
    /// Size names of a strip chart (width and height). Only the names are used: CEStripChartCtrl
    /// compares them as text with CEChartStrip.sWidth and sHeight.
    /// </summary>
    public enum _StripChartSize : int
    {
        sdkNSXXSmall = 0,
        sdkNSXSmall = 1,
        sdkNSSmall = 2,
        sdkNSMedium = 3,
        sdkNSLarge = 4,
        sdkNSXLarge = 5,
        sdkNSXXLarge = 6,
    }
}
