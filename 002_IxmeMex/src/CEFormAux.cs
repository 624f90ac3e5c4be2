namespace IxmeMex
{
    /// <summary>
    /// Lets a CEDialogCtrl, which already derives from Form, travel as a CBaseControl; the dialog
    /// writes its choice results through it.
    /// </summary>
    internal class CEFormAux : UserInterfaceBase.CBaseControl
    {
        internal CEDialogCtrl oDialogCtrl;

        internal CEFormAux()
        {
        }
    }
}
