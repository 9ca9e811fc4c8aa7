/*
 * Base class that gives derived viewers the root work item, its view factory and six lazily
 * created remote service proxies. Each proxy property looks first in its static field, then in the
 * work item's State under a fixed key, and only then creates the proxy through the communication
 * service and stores it in State. Because the fields are static, the first proxy found or created
 * is returned by every instance afterwards, whichever work item that instance was given.
 */
using System.Collections.Concurrent;
using SCFBaseLib.Services;
using Microsoft.Practices.CompositeUI;
using RenleRix.TaskManage.Client.Interface;
using RenleRix.TaskManage.ICInterface;
using RenleRix.OrgManage.ICInterface;
using RenleRix.CaseManage.ICInterface;
using RenleRix.ICDocument;
using RenleRix.Logging.ICInterface;
using RenleRix.RightManage.ICInterface;

namespace SmartClient.Backdoor
{
    class TyywInterface
    {
        public TyywInterface(WorkItem RootWorkItem)
        {
            this.RootWorkItem = RootWorkItem;
            // Resolved once at construction, so later changes to the work item's services are not
            // seen through ViewFactory.
            this.ViewFactory = RootWorkItem.Services.Get<IViewLocateService>(true);

        }

        /// <summary>
        /// Every proxy property reads this, both for its State dictionary and for the communication
        /// service.
        /// </summary>
        public WorkItem RootWorkItem { get; set; }
        public IViewLocateService ViewFactory { get; set; }
        //权限管理
        static IRightManagePrx m_RightMangager = null;
        /// <summary>
        /// Lookup order: static field, then State["rightManagePrx"], then a new proxy for
        /// "RightManageService.Proxy"; a proxy found in State is copied into the static field, so
        /// later reads skip State.
        /// </summary>
        public IRightManagePrx RightServices
        {
            get
            {
                // Once set, the static field wins over State, so replacing State["rightManagePrx"]
                // later has no effect here.
                if (null != m_RightMangager)
                    return m_RightMangager;
                // The as cast yields null both for a missing entry and for one of another type,
                // and either case leads to creating a new proxy.
                m_RightMangager = RootWorkItem.State["rightManagePrx"] as IRightManagePrx;
                if (null == m_RightMangager)
                {
                    RenleRix.ICECore.Client.ICommunicationService com = RootWorkItem.Services.Get<RenleRix.ICECore.Client.ICommunicationService>();
                    m_RightMangager = com.CreateRemoteObj<RenleRix.RightManage.ICInterface.IRightManagePrx,
                                                          RenleRix.RightManage.ICInterface.IRightManagePrxHelper>("RightManageService.Proxy");
                    // Storing in State lets a later lookup on this work item find the proxy under
                    // the same key.
                    RootWorkItem.State["rightManagePrx"] = m_RightMangager;
                }
                return m_RightMangager;
            }
        }

        //任务
        static TaskBizDataSourcePrx prx = null;
        /// <summary>
        /// Same three-step lookup as RightServices, using key "taskBizDataPrx" and proxy name
        /// "TaskBizDataSource.Proxy".
        /// </summary>
        public TaskBizDataSourcePrx TaskBizDataPrx
        {
            get
            {
                if (null != prx)
                    return prx;
                prx = RootWorkItem.State["taskBizDataPrx"] as TaskBizDataSourcePrx;
                if (null == prx)
                {
                    RenleRix.ICECore.Client.ICommunicationService com = RootWorkItem.Services.Get<RenleRix.ICECore.Client.ICommunicationService>();
                    prx = com.CreateRemoteObj<RenleRix.TaskManage.ICInterface.TaskBizDataSourcePrx,
                                              RenleRix.TaskManage.ICInterface.TaskBizDataSourcePrxHelper>("TaskBizDataSource.Proxy");
                    RootWorkItem.State["taskBizDataPrx"] = prx;
                }
                return prx;
            }
        }

        //组织机构服务
        static IOrgManagePrx m_orgManager = null;
        /// <summary>
        /// Same lookup with key "orgMangePrx", spelled as the code has it, and proxy name
        /// "OrgManageService.Proxy".
        /// </summary>
        public IOrgManagePrx OrgServices
        {
            get
            {
                if (null != m_orgManager)
                    return m_orgManager;

                m_orgManager = RootWorkItem.State["orgMangePrx"] as IOrgManagePrx;
                if (null == m_orgManager)
                {
                    RenleRix.ICECore.Client.ICommunicationService com = RootWorkItem.Services.Get<RenleRix.ICECore.Client.ICommunicationService>();
                    m_orgManager = com.CreateRemoteObj<RenleRix.OrgManage.ICInterface.IOrgManagePrx,
                                                         RenleRix.OrgManage.ICInterface.IOrgManagePrxHelper>("OrgManageService.Proxy");
                    RootWorkItem.State["orgMangePrx"] = m_orgManager;
                }
                return m_orgManager;
            }

        }

        //日志
        static LoggerPrx prxLogger = null;
        /// <summary>
        /// Same lookup with key "loggerPrx" and proxy name "LogService.Proxy".
        /// </summary>
        public LoggerPrx LoggerPrx
        {
            get
            {
                if (null != prxLogger)
                    return prxLogger;
                prxLogger = RootWorkItem.State["loggerPrx"] as LoggerPrx;
                if (null == prxLogger)
                {
                    RenleRix.ICECore.Client.ICommunicationService com = RootWorkItem.Services.Get<RenleRix.ICECore.Client.ICommunicationService>();
                    prxLogger = com.CreateRemoteObj<RenleRix.Logging.ICInterface.LoggerPrx,
                                                          RenleRix.Logging.ICInterface.LoggerPrxHelper>("LogService.Proxy");
                    RootWorkItem.State["loggerPrx"] = prxLogger;
                }
                return prxLogger;
            }
        }

        //文书服务
        static DocumentServicePrx prxDoc = null;
        /// <summary>
        /// Same lookup with key "documentPrx" and proxy name "DocumentService.Proxy".
        /// </summary>
        public DocumentServicePrx DocumentPrx
        {
            get
            {
                if (null != prxDoc)
                    return prxDoc;
                prxDoc = RootWorkItem.State["documentPrx"] as DocumentServicePrx;
                if (null == prxDoc)
                {
                    RenleRix.ICECore.Client.ICommunicationService com = RootWorkItem.Services.Get<RenleRix.ICECore.Client.ICommunicationService>();
                    prxDoc = com.CreateRemoteObj<RenleRix.ICDocument.DocumentServicePrx,
                                                          RenleRix.ICDocument.DocumentServicePrxHelper>("DocumentService.Proxy");
                    RootWorkItem.State["documentPrx"] = prxDoc;
                }
                return prxDoc;
            }
        }

        //案件接收发送
        static RecSendCaseServicePrx prxCaseRec = null;
        /// <summary>
        /// Same lookup with key "recSendCasePrx" and proxy name "RecSendCaseService.Proxy".
        /// </summary>
        public RecSendCaseServicePrx RecSendCasePrx
        {
            get
            {
                if (null != prxCaseRec)
                    return prxCaseRec;
                prxCaseRec = RootWorkItem.State["recSendCasePrx"] as RecSendCaseServicePrx;
                if (null == prxCaseRec)
                {
                    RenleRix.ICECore.Client.ICommunicationService com = RootWorkItem.Services.Get<RenleRix.ICECore.Client.ICommunicationService>();
                    prxCaseRec = com.CreateRemoteObj<RenleRix.CaseManage.ICInterface.RecSendCaseServicePrx,
                                                          RenleRix.CaseManage.ICInterface.RecSendCaseServicePrxHelper>("RecSendCaseService.Proxy");
                    RootWorkItem.State["recSendCasePrx"] = prxCaseRec;
                }
                return prxCaseRec;
            }
        }
    }
}
