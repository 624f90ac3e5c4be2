#region File details
#endregion

using System;
using System.Threading;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    /// <summary>
    /// The dialogs of a running DD method. Each dialog is shown by setting the method GUI host
    /// values (see <see cref="CMethodUIConstants"/>) that the method GUI module observes; a
    /// dialog that needs an answer waits until the GUI presses its Next or Cancel button, then
    /// reads the result values. Return values follow the DDS built-ins: 0 success, -1 aborted.
    /// </summary>
    public class CMethodUIProvider
    {
        private const int _ciSuccess = 0;
        private const int _ciAborted = -1;

        /// <summary>Method status values the method GUI reads: running, finished.</summary>
        private const int _ciMethodStatusRunning = 3;
        private const int _ciMethodStatusFinished = 8;

        /// <summary>Bits of the visible dialog elements: choice list, edit field, Next button.</summary>
        private const int _ciElementChoices = 1;
        private const int _ciElementEditField = 8;
        private const int _ciElementNext = 16;

        /// <summary>Access mode of the method GUI: its values and choices go to the device.</summary>
        private const int _ciAccessModeDevice = 1;

        /// <summary>Values of the Next and Cancel buttons: shown (enabled), pressed.</summary>
        private const int _ciButtonDisplay = 1;
        private const int _ciButtonPressed = 2;

        private CDeviceDriver _DeviceDriver;
        private AutoResetEvent _GuiAnswerEvent = new AutoResetEvent(false);
        private Types.tObserverCallBack _GuiButtonObserver;

        public CMethodUIProvider(CDeviceDriver deviceDriver)
        {
            _DeviceDriver = deviceDriver;
            _GuiButtonObserver = new Types.tObserverCallBack(OnGuiButtonChange);
        }

        #region helpers

        private void SetHostValue(string strName, object value)
        {
            if (!_DeviceDriver.SetTLOValue(strName, value, Types.eOnOfflineIdx.ONLINE))
            {
                Log.Warn(this, "Method GUI value is not available: " + strName);
            }
        }

        private string GetHostValue(string strName)
        {
            Types.IAttrValueSingleValueBase value = _DeviceDriver.GetTLOValue(strName, Types.eOnOfflineIdx.ONLINE) as Types.IAttrValueSingleValueBase;
            return (value == null) ? null : value.GetValueString();
        }

        /// <summary>The DD label of the block's method, else its item id ("0x...").</summary>
        private string MethodLabel(CFFDeviceBlock block, uint meth_item_id)
        {
            CTLODataItem method = _DeviceDriver.GetTLODataItem(_DeviceDriver.GetTLOId(_DeviceDriver.SymbolicNames.CreateTLOName(block, (int)meth_item_id)));
            Types.tAttributeFlags attrFlags = 0;
            Types.IAttrValueSingleValueBase label = (method == null) ? null : method.getAttribute((short)Types.eAttributeIndex.kLabel, Types.eOnOfflineIdx.ONLINE, ref attrFlags) as Types.IAttrValueSingleValueBase;
            return (label == null) ? string.Format("0x{0:x}", meth_item_id) : label.GetValueString();
        }

        private void OnGuiButtonChange(Types.IAttributeValueBase value, Types.tAttributeFlags attrFlags, Types.tParamFlags paramFlags, int attributeId, Types.eOnOfflineIdx enOnOffline)
        {
            _GuiAnswerEvent.Set();
        }

        private bool IsPressed(string strButton)
        {
            return _ciButtonPressed.ToString().Equals(GetHostValue(strButton));
        }

        /// <summary>
        /// Shows the prompt with the given elements and Next and Cancel enabled, and waits until
        /// the GUI presses one of them. The host values are single storage: they are observed on
        /// the offline side, which is no online connection request.
        /// </summary>
        private unsafe int ShowAndWait(CFFDeviceBlock block, sbyte* prompt, int elements)
        {
            string[] buttons = new string[] { CMethodUIConstants._cstrVarName_MethodGUI_DialogButton1, CMethodUIConstants._cstrVarName_MethodGUI_ButtonBarAbort };
            int[] attributeIds = new int[buttons.Length];
            Types.tAttributeFlags attrFlags = 0;
            Types.tParamFlags paramFlags = 0;
            for (int i = 0; i < buttons.Length; i++)
            {
                SetHostValue(buttons[i], _ciButtonDisplay);
                attributeIds[i] = _DeviceDriver.GetTLOAttributeId(_DeviceDriver.GetTLOId(buttons[i]), (short)Types.eAttributeIndex.kValue);
                _DeviceDriver.StartObserve(attributeIds[i], Types.eOnOfflineIdx.OFFLINE, _GuiButtonObserver, ref attrFlags, ref paramFlags);
            }
            try
            {
                SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_PromptMessage, prompt == null ? string.Empty : new string(prompt));
                SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_VisibleDialogElements, elements);
                while (!IsPressed(CMethodUIConstants._cstrVarName_MethodGUI_DialogButton1) && !IsPressed(CMethodUIConstants._cstrVarName_MethodGUI_ButtonBarAbort))
                {
                    _GuiAnswerEvent.WaitOne();
                }
            }
            finally
            {
                foreach (int attributeId in attributeIds)
                {
                    _DeviceDriver.StopObserve(attributeId, Types.eOnOfflineIdx.OFFLINE, _GuiButtonObserver);
                }
            }
            bool bAborted = IsPressed(CMethodUIConstants._cstrVarName_MethodGUI_ButtonBarAbort) || (block != null && block.IsMethodAbortionActive());
            return bAborted ? _ciAborted : _ciSuccess;
        }

        /// <summary>The prompt alone: no element is shown, so the GUI opens no dialog for it at once.</summary>
        private unsafe int ShowOnly(sbyte* prompt)
        {
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_PromptMessage, prompt == null ? string.Empty : new string(prompt));
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_VisibleDialogElements, 0);
            return _ciSuccess;
        }

        #endregion

        #region dialogs

        public unsafe int displayMsgAndAcknowledge(CFFDeviceBlock block, ENV_INFO* env_info, sbyte* buffer)
        {
            return ShowAndWait(block, buffer, _ciElementNext);
        }

        public unsafe int displayMsgAndReturnImmediately(CFFDeviceBlock block, ENV_INFO* env_info, sbyte* buffer)
        {
            return ShowOnly(buffer);
        }

        /// <summary>The delay is in seconds.</summary>
        public unsafe int displayMsgAndReturnAfterDelay(CFFDeviceBlock block, ENV_INFO* env_info, sbyte* buffer, int delay)
        {
            ShowOnly(buffer);
            Thread.Sleep(Math.Max(delay, 0) * 1000);
            return block.IsMethodAbortionActive() ? _ciAborted : _ciSuccess;
        }

        public unsafe int displayContinuouslyUpdatingMsg(CFFDeviceBlock block, ENV_INFO* env_info, sbyte* prompt, uint* var_ids, int* var_subindices)
        {
            return ShowOnly(prompt);
        }

        /// <summary>
        /// Asks for a value of the variable (pc_p_ref) in the GUI's edit field of that variable,
        /// which writes it to the device; the variable's online value after Next is written into
        /// var_value as its type needs.
        /// </summary>
        public unsafe int UserInputVariableValue(CFFDeviceBlock block, ENV_INFO* env_info, sbyte* buffer, P_REF* pc_p_ref, EVAL_VAR_VALUE* var_value)
        {
            string strVariable = _DeviceDriver.SymbolicNames.CreateTLOName(block, (int)pc_p_ref->val.Id);
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_EditFieldVarName, strVariable);
            int result = ShowAndWait(block, buffer, _ciElementEditField | _ciElementNext);
            if (result == _ciSuccess)
            {
                CTLODataItem dataItem = _DeviceDriver.GetTLODataItem(_DeviceDriver.GetTLOId(strVariable));
                Types.tAttributeFlags attrFlags = 0;
                Types.IAttrValueSingleValueBase value = (dataItem == null) ? null : dataItem.getAttribute((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.ONLINE, ref attrFlags) as Types.IAttrValueSingleValueBase;
                string answer = (value == null) ? string.Empty : value.GetValueString();
                if (!CAttrValueConversion.SetEvalVarValue(var_value, answer))
                {
                    Log.Warn(this, "The entered value does not fit the variable: " + answer);
                    result = _ciAborted;
                }
            }
            return result;
        }

        /// <summary>Offers the choices of the list, separated by ';'; the selection is 1-based.</summary>
        public unsafe int userInputSelectionList(CFFDeviceBlock block, ENV_INFO* env_info, sbyte* buffer, SELECT_LIST* select_list, int* selection)
        {
            string[] choices = new string[select_list->count];
            for (int i = 0; i < choices.Length; i++)
            {
                choices[i] = new string(select_list->items[i]);
            }
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_Choices, string.Join(";", choices));
            int result = ShowAndWait(block, buffer, _ciElementChoices | _ciElementNext);
            if (result == _ciSuccess)
            {
                int choice;
                *selection = int.TryParse(GetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_ChoicesResult), out choice) ? choice : 0;
            }
            return result;
        }

        public unsafe int userInputDisplayMenu(CFFDeviceBlock block, ENV_INFO* env_info, SELECT_LIST* select_list, int* selection, uint menuid)
        {
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_Menu, string.Format("0x{0:x}", menuid));
            return userInputSelectionList(block, env_info, null, select_list, selection);
        }

        public unsafe int processMethodStarting(CFFDeviceBlock block, ENV_INFO* env_info, uint meth_item_id)
        {
            block.SetMethodAbortionActive(false);
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_PDTAG, block.GetBlockTag());
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_MethodName, MethodLabel(block, meth_item_id));
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_MethodAccessMode, _ciAccessModeDevice);
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_MethodStatus, _ciMethodStatusRunning);
            return _ciSuccess;
        }

        public unsafe int processMethodComplete(CFFDeviceBlock block, ENV_INFO* env_info, uint meth_item_id, int rs)
        {
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_MethodStatus, _ciMethodStatusFinished);
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_VisibleDialogElements, 0);
            return _ciSuccess;
        }

        /// <summary>Ends the method at the next statement once the user aborted it.</summary>
        public unsafe void processMethodExecStmtHook(CFFDeviceBlock block, ENV_INFO* env_info)
        {
            if (block.IsMethodAbortionActive())
            {
                ENV_INFO2 env_info2;
                Module.env_to_env2(env_info, &env_info2);
                CStringWrapper message = new CStringWrapper("Method aborted by the user");
                Module.method_abort(message.c_str(), &env_info2);
            }
        }

        #endregion
    }
}
