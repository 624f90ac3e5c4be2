namespace IxmeMex
{
    /// <summary>
    /// Observer numbers of the chart wrappers (CEChartGauge, CEChart_vBar, CEChartStrip); each
    /// equals the observer slot of its attribute.
    /// </summary>
    public enum N_TYPE : int
    {
        N_TYPE_LABEL = 0,
        N_TYPE_HELP = 1,
        N_TYPE_PRINT2 = 2,
        N_TYPE_PRINT1 = 3,
        N_TYPE_PRINT3 = 4,
        N_TYPE_OBSERVATEOBJECTEXT = 5,
        N_TYPE_CONTAINSLIST = 6,
        N_TYPE_VALIDITY = 7,
    }
}
