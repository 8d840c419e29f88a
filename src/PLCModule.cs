/*
 * Prism module that, when initialized, stores the event aggregator in a static field, registers
 * the PLC edit and status views in the job tab region, and then initializes the PLC view-model
 * service.
 */
using Prism.Common;
using Prism.Common.PLCService.PLCCore;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.PLC.Service;
using Prism.PLC.Views;

using WAF_OnePass.Applications.Services;
using Prism.Events;

namespace Prism.PLC
{
    public class PLCModule : IModule
    {
        /// <summary>
        /// Null until OnInitialized runs. B25H_PLCStatusView reads it in its constructor, so that
        /// view must be created after module initialization.
        /// </summary>
        public static IEventAggregator eventAggregator;

        public void OnInitialized(IContainerProvider containerProvider)
        {
            eventAggregator = containerProvider.Resolve<IEventAggregator>();

            var regionManager = containerProvider.Resolve<IRegionManager>();
            
            regionManager.RegisterViewWithRegion(
                RegionConst.JobTabRegion,
                typeof(PLCEdit));

            regionManager.RegisterViewWithRegion(
                RegionConst.JobTabRegion,
                typeof(PLCStatus));

            PLCCoreVMService.PLCVMService.Init(containerProvider);
        }
        

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
