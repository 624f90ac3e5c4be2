namespace IxmeMex
{
    /// <summary>
    /// Observer slots of a grid cell variable (CEVariableGrid); the values index its eight observer arrays.
    /// </summary>
    public enum enumDTGrid : int
    {
        HELP = 0,
        LABEL = 1,
        UNIT = 2,
        VALUE = 3,
        RANGE = 4,
        HANDLING = 5,
        MENU_ITEMS = 6,
        ERROR_INFORMATION = 7,
    }
}
