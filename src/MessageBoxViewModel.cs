/*
 * Holds the four texts shown by the message box as bindable strings, which MessageBoxController
 * sets from the MESSAGE_BOX_TIPS payload. Each setter stores the value and then calls PropChanged
 * with the property name, so every assignment notifies the view, even when the value is unchanged.
 */
using Game.Core;
using UnityEngine.UI;

namespace Game
{
    [DataBinding]
    public class MessageBoxViewModel : ViewModel
    {
        private string mMessageTips;

        [DataBinding]
        public string MessageTips
        {
            get => mMessageTips;
            set
            {
                mMessageTips = value;
                PropChanged(nameof(MessageTips));
            }
        }

        private string mMessageTitle;

        [DataBinding]
        public string MessageTitle
        {
            get => mMessageTitle;
            set
            {
                mMessageTitle = value;
                PropChanged(nameof(MessageTitle));
            }
        }

        /// <summary>
        /// ConfirmName and CancelName are button captions. The short MessageBoxManager.Open
        /// overload fills them with fixed literals.
        /// </summary>
        private string mConfirmName;

        [DataBinding]
        public string ConfirmName
        {
            get => mConfirmName;
            set
            {
                mConfirmName = value;
                PropChanged(nameof(ConfirmName));
            }
        }

        private string mCancelName;

        [DataBinding]
        public string CancelName
        {
            get => mCancelName;
            set
            {
                mCancelName = value;
                PropChanged(nameof(CancelName));
            }
        }
    }
}
