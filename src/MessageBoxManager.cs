/*
 * Opens the KNMessageBox popup and, from the Open callback, distributes MESSAGE_BOX_TIPS with the
 * texts and actions that MessageBoxController reads by position.
 */
using Game.Core;
using Knight.Framework;
using System;
using Knight.Core;
namespace Game
{
    public class MessageBoxManager : TSingleton<MessageBoxManager>
    {
        MessageBoxManager()
        {

        }

        public void Open(string rTitle, string rTips, string rConfirmName, string rCancelName, Action rConfirmAction = null, Action rCancelAction = null)
        {
            TSingleton<ViewManager>.Instance.Open("KNMessageBox", View.State.Popup, _ =>
            {
                TSingleton<EventManager>.Instance.Distribute((ushort)EventID.MESSAGE_BOX_TIPS, rTitle, rTips, rConfirmName, rCancelName, rConfirmAction, rCancelAction);
            });
        }

        /// <summary>
        /// Short form that supplies fixed literal title and button captions. Both actions default
        /// to null.
        /// </summary>
        public void Open(string rTips, Action rConfirmAction = null, Action rCancelAction = null)
        {
            Open("提示", rTips, "确认", "取消", rConfirmAction, rCancelAction);
        }
    }
}
