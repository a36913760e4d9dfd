/*
 * Shows a reward popup. When the OpenAwardBoxView event arrives, each AwardConfigItem in its
 * arguments is turned into an icon name and a caption on AwardBoxViewModel, whose setters notify
 * the bound UI. The confirm button closes the view through ViewManager.
 */
using System;
using System.Threading.Tasks;
using Knight.Framework;
using Knight.Framework.Game;
using Knight.Core;
using UnityEngine.UI;
using UnityEngine;
using Knight.Framework.Log;
using Game.Core;

namespace Game
{
    internal class AwardBoxController : ViewController
    {
        [GameBinding("AwardBox")]
        public AwardBoxViewModel AwardBox;

        public AwardBoxController()
        {

        }

        [DataBinding]
        protected void OnBtnConfirm_Clicked(EventArg rEventArg)
        {
            //关闭界面
            TSingleton<ViewManager>.Instance.CloseView(this.GUID);
        }

        protected async override Task OnInitialize()
        {
            await base.OnInitialize();
        }

        protected override void OnUpdate()
        {

        }

        [Event((ushort)ViewEventDefine.OpenAwardBoxView)]
        private void OpenAwardBoxView(EventArg eventArg)
        {
            // Every argument writes the same two properties, so with several items only the last
            // one stays on screen.
            for (int nIndex = 0; nIndex < eventArg.Args.Count; nIndex++)
            {
                AwardConfigItem arg = eventArg.Get<AwardConfigItem>(nIndex);
                // Item ID 1 gets the fixed diamond icon and a localized format string filled with
                // its count. Any other ID is looked up in the item table and takes its icon and a
                // name localized by the row ID, and its count is not shown.
                if (arg.ID == 1)
                {
                    string strContent = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage(7002), arg.Count);
                    AwardBox.CurAwardImg = "icon_diamond";
                    AwardBox.CurAwardName = strContent;
                }
                else
                {
                    RofItemRow rItemRow = TSingleton<RofManager>.Instance.RofItemTable.GetDataByID(arg.ID);
                    AwardBox.CurAwardImg = rItemRow.IconName;
                    AwardBox.CurAwardName = TSingleton<LocalizationManager>.Instance.GetMultiLanguage(rItemRow.ID);
                }
            }
        }
    }

    public class AwardConfigItem
    {
        public int ID;
        public int Count;
    }

    [DataBinding]
    public class AwardBoxViewModel : ViewModel
    {
        private string mCurAwardImg;
        private string mCurAwardName;

        [DataBinding]
        public string CurAwardName
        {
            get { return this.mCurAwardName; }
            // PropChanged is raised after the field is stored so bound UI reads the new value; the
            // string passed must match the property name.
            set
            {
                this.mCurAwardName = value;
                PropChanged("CurAwardName");
            }
        }

        [DataBinding]
        public string CurAwardImg
        {
            get { return this.mCurAwardImg; }
            set
            {
                this.mCurAwardImg = value;
                PropChanged("CurAwardImg");
            }
        }
    }
}
