/*
 * Supplies the string keys that name method dialog variables and typed method-execution values, so
 * code can refer to a shared variable through one constant instead of repeating the literal. Each
 * key's value is its field name without the prefix.
 */
namespace DeviceDriver
{
    /// <summary>
    /// Every key is a static field, so an instance adds no state of its own.
    /// </summary>
    public class CMethodUIConstants
    {
        public static string _cstrVarName_MethodGUI_PDTAG = "MethodGUI_PDTAG";

        public static string _cstrVarName_MethodGUI_MethodName = "MethodGUI_MethodName";

        /// <summary>
        /// Method status, GUI status and access mode are kept under three separate keys rather than
        /// one combined status variable.
        /// </summary>
        public static string _cstrVarName_MethodGUI_MethodStatus = "MethodGUI_MethodStatus";
        public static string _cstrVarName_MethodGUI_GUIStatus = "MethodGUI_GUIStatus";
        public static string _cstrVarName_MethodGUI_MethodAccessMode = "MethodGUI_MethodAccessMode";

        public static string _cstrVarName_MethodGUI_ButtonBarAbort = "MethodGUI_ButtonBarAbort";

        public static string _cstrVarName_MethodGUI_VisibleDialogElements = "MethodGUI_VisibleDialogElements";

        /// <summary>
        /// Each choice list has a matching result key, so a single-choice list and its selected
        /// answer are stored under two different variable names.
        /// </summary>
        public static string _cstrVarName_MethodGUI_Choices = "MethodGUI_Choices";
        public static string _cstrVarName_MethodGUI_ChoicesResult = "MethodGUI_ChoicesResult";

        /// <summary>
        /// Multi-choice lists follow the same list-and-result pairing as single choices.
        /// </summary>
        public static string _cstrVarName_MethodGUI_MultiChoices = "MethodGUI_MultiChoices";
        public static string _cstrVarName_MethodGUI_MultiChoicesResult = "MethodGUI_MultiChoicesResult";

        public static string _cstrVarName_MethodGUI_PromptMessage = "MethodGUI_PromptMessage";

        public static string _cstrVarName_MethodGUI_Icon = "MethodGUI_Icon";

        public static string _cstrVarName_MethodGUI_EditFieldVarName = "MethodGUI_EditFieldVarName";

        public static string _cstrVarName_MethodGUI_DialogButton1 = "MethodGUI_DialogButton1";

        /// <summary>
        /// There is one value key per data type, so a caller picks the key whose suffix matches the
        /// type of the value being exchanged.
        /// </summary>
        public static string _cstrVarName_MethodExec_ValueChar = "MethodExec_ValueChar";
        public static string _cstrVarName_MethodExec_ValueSInt2 = "MethodExec_ValueSInt2";
        public static string _cstrVarName_MethodExec_ValueSInt4 = "MethodExec_ValueSInt4";
        public static string _cstrVarName_MethodExec_ValueUInt2 = "MethodExec_ValueUInt2";
        public static string _cstrVarName_MethodExec_ValueUInt4 = "MethodExec_ValueUInt4";
        public static string _cstrVarName_MethodExec_ValueFloat = "MethodExec_ValueFloat";
        public static string _cstrVarName_MethodExec_ValueDouble = "MethodExec_ValueDouble";
        public static string _cstrVarName_MethodExec_ValueString = "MethodExec_ValueString";
        public static string _cstrVarName_MethodExec_ValuePassword = "MethodExec_ValuePassword";

        public static string _cstrVarName_MethodExec_Parameter = "MethodExec_Parameter";

        public static string _cstrVarName_MethodGUI_Menu = "MethodGUI_Menu";

        /// <summary>
        /// The empty constructor adds nothing, since the keys are reachable without an instance.
        /// </summary>
        public CMethodUIConstants()
        {
        }
    }
}
