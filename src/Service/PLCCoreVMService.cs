/*
 * Chooses the PLC service and its two views from one table keyed by PLCCoreService.CurrentPLC2B,
 * which is read once when the type initializes. The service is created lazily as a single shared
 * instance, while each view call builds a new element. A key missing from the table makes every
 * lookup throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Prism.Common.PLCService.PLCCore.Model;
using Prism.Common.PLCService;
using Prism.PLC.Service;
using WAF_OnePass.Domain.CInterface;
using WAF_OnePass.Domain;
using Prism.Common.PLCService.PLCCore;
using Prism.Common.Log;
using BYHXLog;
using Prism.Common.Util;
using Prism.Common.Event;
using Prism.Events;
using Prism.Common;
using static Prism.Common.PLCService.PLCCore.PLCCoreService;
using Prism.Ioc;
using WAF_OnePass.Applications.Controllers;
using Prism.PLC.Views;
using BYHXModbus;

namespace Prism.PLC.Service
{
    /// <summary>
    /// PLC 核心实现服务
    /// </summary>

    public class PLCCoreVMService
    {
        #region PLCVMService 实现
        private static readonly int plc2B = PLCCoreService.CurrentPLC2B;
        /// <summary>
        /// 类型1：编辑界面，状态界面，Vm类
        /// </summary>
        private static Dictionary<int, (Type, Type, Type)> plc2BDic = new Dictionary<int, (Type, Type, Type)>
        {
            {0,(typeof(FrameworkElement),typeof(FrameworkElement),typeof(PLCVMServiceBase))},
            {1,(typeof(DF_PLCEditView),typeof(DF_PLCStatusView),typeof(DF_PLCVMService))},
            {2,(typeof(B25H_PLCEditView),typeof(B25H_PLCStatusView),typeof(B25H_PLCVMService))},
        };

        private static PLCVMServiceBase _PLCVMService;

        public static PLCVMServiceBase PLCVMService
        {
            get
            {
                return GetSingleton();                
            }
        }

        private static object locker = new object();
        /// <summary>
        /// Double-checked creation: the unlocked check returns an existing instance without
        /// locking, and the second check inside the lock stops two threads that both saw null from
        /// each creating an instance.
        /// </summary>
        private static PLCVMServiceBase GetSingleton()
        {
            if (_PLCVMService != null)
            {
                return _PLCVMService;
            }
            lock (locker)
            {
                if (_PLCVMService != null)
                    return _PLCVMService;
                // The instance is built with its parameterless constructor; Init is not called
                // here, so callers must call it.
                _PLCVMService = Activator.CreateInstance(plc2BDic[plc2B].Item3) as PLCVMServiceBase;
            }
            return _PLCVMService;

        }
        /// <summary>
        /// 根据当前的PLC编号获取PLC编辑界面
        /// </summary>
        /// <returns></returns>
        public static FrameworkElement GetPLCEditView()
        {
            // A new element is created on every call, so each caller gets its own view.
            return Activator.CreateInstance(plc2BDic[plc2B].Item1) as FrameworkElement;
        }
        /// <summary>
        /// 根据当前的PLC编号获取PLC状态界面
        /// </summary>
        /// <returns></returns>
        public static FrameworkElement GetPLCStatusView()
        {
            return Activator.CreateInstance(plc2BDic[plc2B].Item2) as FrameworkElement;
        }
        #endregion  
    }
}
