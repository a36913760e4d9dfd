/*
 * Fills a message box view from a MESSAGE_BOX_TIPS event and runs the matching caller action when
 * a button is pressed. The event payload sets the four texts on MessageInfo and keeps the confirm
 * and cancel actions in fields. Each button handler then runs one stored action through
 * UtilTool.SafeExecute and closes this view by its GUID.
 */
using Game.Core;
using Knight.Core;
using Knight.Framework;
using Knight.Framework.Game;
using System;

namespace Game
{
    public class MessageBoxController : ViewController
    {
        [GameBinding("MessageInfo")]
        public MessageBoxViewModel MessageInfo;

        private Action mConfirmHandler;
        private Action mCancelHandler;

        [Event((ushort)EventID.MESSAGE_BOX_TIPS)]
        void OnMessageTipsHandler(EventArg rEventArg)
        {
            // Payload positions 0 to 5 must match the argument order that MessageBoxManager.Open
            // passes to Distribute: title, tips, confirm label, cancel label, confirm action,
            // cancel action.
            MessageInfo.MessageTitle = rEventArg.Get<string>(0);
            MessageInfo.MessageTips = rEventArg.Get<string>(1);
            MessageInfo.ConfirmName = rEventArg.Get<string>(2);
            MessageInfo.CancelName = rEventArg.Get<string>(3);
            mConfirmHandler = rEventArg.Get<Action>(4);
            mCancelHandler = rEventArg.Get<Action>(5);
        }

        [DataBinding]
        void OnBtnConfirm_Clicked(EventArg rEventArg)
        {
            UtilTool.SafeExecute(mConfirmHandler);
            TSingleton<ViewManager>.Instance.CloseView(GUID, null);
        }


        [DataBinding]
        void OnBtnCancel_Clicked(EventArg rEventArg)
        {
            UtilTool.SafeExecute(mCancelHandler);
            TSingleton<ViewManager>.Instance.CloseView(GUID, null);
        }


        /// <summary>
        /// The close button runs the cancel action, the same as the cancel button.
        /// </summary>
        [DataBinding]
        void OnBtnClose_Clicked(EventArg rEventArg)
        {
            UtilTool.SafeExecute(mCancelHandler);
            TSingleton<ViewManager>.Instance.CloseView(GUID, null);
        }
    }
}
