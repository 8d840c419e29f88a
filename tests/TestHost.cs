using System;
using System.Diagnostics;
using System.Threading;
using Prism.Common.PLCService;
using Prism.Common.Util;
using Prism.Events;
using Prism.Ioc;
using Prism.Resource.Dialog;
using Xunit;

// The PLC, the config and the dialogs are static, as in the host: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prism.PLC.Tests
{
    /// <summary>
    /// Joins the container and the one event aggregator as the host does, with a connected PLC
    /// whose register table is empty.
    /// </summary>
    internal static class TestHost
    {
        public static Container Make()
        {
            EventAggregator aggregator = new EventAggregator();
            EventHelper.EventAggregator = aggregator;
            Container container = new Container();
            container.RegisterInstance<IEventAggregator>(aggregator);

            PLCService.ModbusClient.IsConnected = true;
            PLCService.ModbusClient.Registers.Clear();
            PLCService.EnableSiemensPLC = false;
            PLCService.PrinterPostion = NozzleModulePosition.Unknown;
            PLCService.CanMoveToPrintPosition = true;
            PLCService.AutoFlashFinished = false;
            DialogHelper.LastMessage = null;
            return container;
        }

        public static bool Bit(int area, int index) =>
            PLCService.ModbusClient.Registers.TryGetValue(area, out int value) && (value & (1 << index)) != 0;

        /// <summary>
        /// Waits for what a timer or another thread does.
        /// </summary>
        public static bool Until(Func<bool> condition, int ms = 3000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
