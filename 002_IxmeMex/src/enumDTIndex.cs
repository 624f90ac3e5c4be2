namespace IxmeMex
{
    /// <summary>
    /// Observer slots of an index variable (CEVariableIndex); the values index its eight observer arrays.
    /// </summary>
    public enum enumDTIndex : int
    {
        MENU_ITEMS = 0,
        LABEL = 1,
        HELP = 2,
        VALID_INDEX = 3,
        VALUE = 4,
        HANDLING = 5,
        RANGE = 6,
        VALIDITY = 7,
    }
}
