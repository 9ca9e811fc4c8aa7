/*
 * Serializable holder for the three service lists: remote, local and background services. Each
 * list is a plain array with no default, so it stays null until set.
 */
using System;

namespace SmartClient.Config
{
    /// <summary>
    /// 所有服务的配置
    /// </summary>
    [Serializable]
    public class ServiceConfig
    {
        /// <summary>
        /// Stored and returned as the same array reference, so changes to its elements are seen by
        /// every reader.
        /// </summary>
        private RemotingService[] remotingServiceList;
        /// <summary>
        /// 远程服务清单
        /// </summary>
        public RemotingService[] RemotingServiceList
        {
            get { return remotingServiceList; }
            set { remotingServiceList = value; }
        }

        private LocalService[] localServiceList;
        /// <summary>
        /// 本地（gac）服务清单
        /// </summary>
        public LocalService[] LocalServiceList
        {
            get { return localServiceList; }
            set { localServiceList = value; }
        }

        private BackgroundService[] backgroundServiceList;
        /// <summary>
        /// 后台服务清单
        /// </summary>
        public BackgroundService[] BackgroundServiceList
        {
            get { return backgroundServiceList; }
            set { backgroundServiceList = value; }
        }
    }
}
