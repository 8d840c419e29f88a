// The host's part, as short as it can be: makes the container and the one event aggregator,
// sets the machine model from the argument (0, 1 or 2), loads the module, and shows one tab per
// view registered for the job tab region. Runs on Windows.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Prism.Common;
using Prism.Common.PLCService.PLCCore;
using Prism.Common.Util;
using Prism.Events;
using Prism.Ioc;
using Prism.PLC;
using Prism.Regions;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
        PLCCoreService.CurrentPLC2B = args.Length > 0 ? int.Parse(args[0]) : 0;

        Container container = new Container();
        EventAggregator eventAggregator = new EventAggregator();
        EventHelper.EventAggregator = eventAggregator;
        container.RegisterInstance<IEventAggregator>(eventAggregator);
        RegionManager regionManager = new RegionManager();
        container.RegisterInstance<IRegionManager>(regionManager);

        PLCModule module = new PLCModule();
        module.RegisterTypes(container);
        module.OnInitialized(container);

        TabControl tabs = new TabControl();
        foreach (Type view in regionManager.Views[RegionConst.JobTabRegion])
        {
            tabs.Items.Add(new TabItem { Header = view.Name, Content = Activator.CreateInstance(view) });
        }
        new Application().Run(new Window { Title = "PLC", Content = tabs, Width = 900, Height = 600 });
    }
}
