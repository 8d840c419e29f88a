/*
 * Base for PLC-specific services: it supplies the platform logger and an empty Init that derived
 * services override to wire themselves up.
 */
using BYHXLog;
using Prism.Common.Log;
using Prism.Ioc;

namespace Prism.PLC.Service
{
    /// <summary>
    /// PLCVMService服务基类,需继承实现
    /// </summary>
    public class PLCVMServiceBase
    {
        /// <summary>
        /// 日志记录器
        /// </summary>
        protected BYHXLogger logger = LogManager.PlatformLogger;
     
        public virtual void Init(IContainerProvider containerProvider)
        {
        }
    }
}
