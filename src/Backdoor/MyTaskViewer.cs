/*
 * Opens one case or document chosen by values in SharedVariable, then ends the process. Show picks
 * the path: a non-empty "wsbh" opens a document through DocManage; otherwise a present "ReadOnly"
 * fires the read-only case topic, and its absence fires the auto-open case card topic. Each path
 * reads "DWBM" and "BMSAH" and kills the process if its call throws, and Show kills it once the
 * chosen call returns.
 */
using System;
using System.Diagnostics;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using RenleRix.Document.Client;
using RenleRix.TaskManage.Client.Interface;

namespace SmartClient.Backdoor
{
    internal class MyTaskViewer : TyywInterface
    {
        public MyTaskViewer(WorkItem RootWorkItem) : base(RootWorkItem)
        {
        }
        
        public void Show()
        {
            DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm(false);
            string wsbh = SharedVariable.Get("wsbh");

            // An empty "wsbh" counts as absent and falls through to the case paths.
            if (!string.IsNullOrEmpty(wsbh))
                OpenWSFile();
            else
            {
                string ReadOnly = SharedVariable.Get("ReadOnly");
                // Only the key's presence matters here; any value it holds selects read-only mode.
                if (ReadOnly != null)
                    OpenForReadOnly();
                else
                    OpenForEdit();
            }
            Process.GetCurrentProcess().Kill();
        }
        /// <summary>
        /// 打开个案进行编辑
        /// </summary>
        private void OpenForEdit()
        {
            try
            {
                string dwbm = SharedVariable.Get("DWBM");
                string bmsah = SharedVariable.Get("BMSAH");
                // The payload is one string, "BMSAH;DWBM"; for example, BMSAH "A1" and DWBM "100"
                // give "A1;100".
                RootWorkItem.EventTopics["EventConst://TaskManage/AutoOpenCaseCard|自动打开案卡"].Fire(string.Format("{0};{1}", bmsah, dwbm), null, RootWorkItem, PublicationScope.Global);
            }
            catch (Exception)
            {
                Process.GetCurrentProcess().Kill();
            }
        }
        /// <summary>
        /// 以只读模式打开个案
        /// </summary>
        private void OpenForReadOnly()
        {
            string dwbm = SharedVariable.Get("DWBM");
            string bmsah = SharedVariable.Get("BMSAH");
            try
            {
                RootWorkItem.EventTopics["EventConst://TaskManage/ReadOnlyCaseDetail|只读个案"].Fire(this, new ReadOnlyCaseDetailArgs(bmsah, dwbm), RootWorkItem, PublicationScope.Global);
            }
            catch (Exception)
            {
                Process.GetCurrentProcess().Kill();
            }
        }
        /// <summary>
        /// 打开文书
        /// </summary>
        private void OpenWSFile()
        {
            try
            {
                string dwbm = SharedVariable.Get("DWBM");
                string bmsah = SharedVariable.Get("BMSAH");
                // A non-numeric value throws here and is caught below, which kills the process;
                // "12" parses to 12.
                int wsbh = Int32.Parse(SharedVariable.Get("wsbh"));

                DocManage dm = new DocManage();
                dm.OpenFile(dwbm,bmsah,wsbh);
            }
            catch (Exception)
            {
                Process.GetCurrentProcess().Kill();
            }
        }
    }
}
