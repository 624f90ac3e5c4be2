namespace IxmeMex
{
    /// <summary>
    /// Observer slots of a floating point variable (CEVariableFloats); the values index its ten observer arrays.
    /// </summary>
    public enum enumDTFloat : int
    {
        HELP = 0,
        LABEL = 1,
        UNIT = 2,
        VALUE = 3,
        RANGE = 4,
        HANDLING = 5,
        VALID_VALUE = 6,
        VALIDITY = 7,
        DISPLAY_FORMAT = 8,
        EDIT_FORMAT = 9,
    }
}
