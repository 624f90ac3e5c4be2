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
    /// dialog that needs an answer waits until the GUI writes its status value, then reads the
    /// result values. Return values follow the DDS built-ins: 0 success, -1 aborted.
    /// </summary>
    public class CMethodUIProvider
    {
        private const int _ciSuccess = 0;
        private const int _ciAborted = -1;

        private CDeviceDriver _DeviceDriver;
        private AutoResetEvent _GuiAnswerEvent = new AutoResetEvent(false);
        private Types.tObserverCallBack _GuiStatusObserver;

        /// <summary>The GUI status value written when the user cancels.</summary>
        public static string GuiStatusAbort = "abort";

        public CMethodUIProvider(CDeviceDriver deviceDriver)
        {
            _DeviceDriver = deviceDriver;
            _GuiStatusObserver = new Types.tObserverCallBack(OnGuiStatusChange);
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

        private void OnGuiStatusChange(Types.IAttributeValueBase value, Types.tAttributeFlags attrFlags, Types.tParamFlags paramFlags, int attributeId, Types.eOnOfflineIdx enOnOffline)
        {
            _GuiAnswerEvent.Set();
        }

        /// <summary>Shows the prompt with the given elements and waits for the GUI's answer.</summary>
        private unsafe int ShowAndWait(CFFDeviceBlock block, sbyte* prompt, string strElements)
        {
            short tloId = _DeviceDriver.GetTLOId(CMethodUIConstants._cstrVarName_MethodGUI_GUIStatus);
            int attributeId = _DeviceDriver.GetTLOAttributeId(tloId, (short)Types.eAttributeIndex.kValue);
            Types.tAttributeFlags attrFlags = 0;
            Types.tParamFlags paramFlags = 0;
            _GuiAnswerEvent.Reset();
            _DeviceDriver.StartObserve(attributeId, Types.eOnOfflineIdx.ONLINE, _GuiStatusObserver, ref attrFlags, ref paramFlags);
            try
            {
                SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_PromptMessage, prompt == null ? string.Empty : new string(prompt));
                SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_VisibleDialogElements, strElements);
                _GuiAnswerEvent.WaitOne();
            }
            finally
            {
                _DeviceDriver.StopObserve(attributeId, Types.eOnOfflineIdx.ONLINE, _GuiStatusObserver);
            }
            bool bAborted = GuiStatusAbort.Equals(GetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_GUIStatus)) || (block != null && block.IsMethodAbortionActive());
            return bAborted ? _ciAborted : _ciSuccess;
        }

        private unsafe int ShowOnly(sbyte* prompt)
        {
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_PromptMessage, prompt == null ? string.Empty : new string(prompt));
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_VisibleDialogElements, "prompt");
            return _ciSuccess;
        }

        #endregion

        #region dialogs

        public unsafe int displayMsgAndAcknowledge(CFFDeviceBlock block, ENV_INFO* env_info, sbyte* buffer)
        {
            return ShowAndWait(block, buffer, "prompt,next");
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

        /// <summary>Asks for a value; the answer (MethodExec_ValueString) is written into var_value as its type needs.</summary>
        public unsafe int UserInputVariableValue(CFFDeviceBlock block, ENV_INFO* env_info, sbyte* buffer, P_REF* pc_p_ref, EVAL_VAR_VALUE* var_value)
        {
            int result = ShowAndWait(block, buffer, "prompt,edit,next");
            if (result == _ciSuccess)
            {
                string answer = GetHostValue(CMethodUIConstants._cstrVarName_MethodExec_ValueString) ?? string.Empty;
                if (!CAttrValueConversion.SetEvalVarValue(var_value, answer))
                {
                    Log.Warn(this, "The entered value does not fit the variable: " + answer);
                    result = _ciAborted;
                }
            }
            return result;
        }

        public unsafe int userInputSelectionList(CFFDeviceBlock block, ENV_INFO* env_info, sbyte* buffer, SELECT_LIST* select_list, int* selection)
        {
            int result = ShowAndWait(block, buffer, "prompt,choices,next");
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
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_MethodName, string.Format("0x{0:x}", meth_item_id));
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_MethodStatus, "running");
            return _ciSuccess;
        }

        public unsafe int processMethodComplete(CFFDeviceBlock block, ENV_INFO* env_info, uint meth_item_id, int rs)
        {
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_MethodStatus, "finished");
            SetHostValue(CMethodUIConstants._cstrVarName_MethodGUI_VisibleDialogElements, string.Empty);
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
