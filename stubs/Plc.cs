// Stand-in for the printer's PLC and the host's PLC library: a Modbus client whose register table
// stands in for the PLC's memory, and the PLC parameters, whose read values the example and the
// tests set to play the PLC side.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using BYHXModbus;
using Domain.SystemSetting;
using Prism.Common.Log;
using Prism.Common.PLCService.PLCCore.Model;
using Prism.Mvvm;

namespace BYHXModbus
{
    /// <summary>
    /// Connects over TCP; writes go into the register table (area address to value) and fail
    /// while not connected.
    /// </summary>
    public class ModbusTcpClient
    {
        public event Action<string, int> OnConnected;
        public event Action OnConnectFailed;

        public bool IsConnected { get; set; }

        public Dictionary<int, int> Registers { get; } = new Dictionary<int, int>();

        public void ConnectServer(string ip, int port)
        {
            try
            {
                using (TcpClient tcp = new TcpClient())
                {
                    tcp.Connect(ip, port);
                }
                IsConnected = true;
            }
            catch (SocketException)
            {
                IsConnected = false;
            }
            if (IsConnected)
                OnConnected?.Invoke(ip, port);
            else
                OnConnectFailed?.Invoke();
        }

        public bool Write(string area, params int[] values)
        {
            if (!IsConnected)
                return false;
            for (int i = 0; i < values.Length; i++)
            {
                Registers[int.Parse(area) + i] = values[i];
            }
            return true;
        }

        public bool WriteMultiShort(string area, short[] values) => Write(area, Array.ConvertAll(values, v => (int)v));
    }
}

namespace Prism.Common.PLCService
{
    public enum PLCCommand
    {
        GoToPrintPosition,
        GoToPrintPositionAfterFlash,
        GoToMaintainPosition,
        请求找平开始命令,
        请求手动闪喷命令,
        请求手动吸墨开始命令,
    }

    public enum PLCReportStatus
    {
        ExecAutoFlash,
        NeedInk,
        Emergency,
    }

    public enum NozzleModulePosition
    {
        Unknown,
        PrintPosition,
    }

    public static class PLCService
    {
        public static ModbusTcpClient ModbusClient { get; } = new ModbusTcpClient();

        public static bool EnableSiemensPLC { get; set; }
        public static NozzleModulePosition PrinterPostion { get; set; }
        public static bool CanMoveToPrintPosition { get; set; }

        /// <summary>
        /// Set once the PLC has been told that the flash-spray it asked for is finished.
        /// </summary>
        public static bool AutoFlashFinished { get; set; }

        /// <summary>
        /// Sets bit index of the 32-bit area.
        /// </summary>
        public static bool SetOneBit(string desc, string area, int index)
        {
            LogManager.PLCLogger.LogInfo(desc);
            return ModbusClient.Write(area, WithBit(area, index, true));
        }

        /// <summary>
        /// Sets or clears bit index of the 16-bit area; log false keeps the write out of the log.
        /// </summary>
        public static bool SetOneBitShort(string desc, string area, int index, bool value = true, bool log = true)
        {
            if (log)
                LogManager.PLCLogger.LogInfo(desc);
            return ModbusClient.WriteMultiShort(area, new[] { (short)WithBit(area, index, value) });
        }

        private static int WithBit(string area, int index, bool value)
        {
            ModbusClient.Registers.TryGetValue(int.Parse(area), out int old);
            return value ? old | (1 << index) : old & ~(1 << index);
        }

        public static bool SetAutoFlashFinished()
        {
            AutoFlashFinished = ModbusClient.IsConnected;
            return AutoFlashFinished;
        }

        /// <summary>
        /// The host's text resource for the key; the key itself here, where no resources are.
        /// </summary>
        public static string GetAppRes(string key) => key;
    }

    /// <summary>
    /// The PLC parameters, one for each id the module names, in the config or the status group.
    /// </summary>
    public class PLCVMService
    {
        private static readonly (int Id, string Name, bool IsStatus)[] paramList =
        {
            (900005, "喷头梁坐标", true),
            (900006, "光源梁坐标", true),
            (900010, "请求手动闪喷", false),
            (900011, "手动执行闪喷信号", true),
            (900012, "闪喷完成", false),
            (900013, "请求找平开始", false),
            (900014, "请求手动吸墨开始", false),
            (900015, "自动清洗", false),
            (910001, "急停按下", true),
        };

        public static PLCVMService Singleton { get; } = new PLCVMService();

        public Dictionary<int, PLCParam> PLCParamsDic { get; } =
            paramList.ToDictionary(p => p.Id, p => new PLCParam(p.Id, p.Name, p.IsStatus));

        public List<PLCParam> PLCConfigParams => PLCParamsDic.Values.Where(p => !p.IsStatus).ToList();

        public List<PLCParam> PLCStatusParams => PLCParamsDic.Values.Where(p => p.IsStatus).ToList();

        public void InitPLCConnection() =>
            PLCService.ModbusClient.ConnectServer(AppSetting.Instance.SiemensPLC.Ip, AppSetting.Instance.SiemensPLC.Port);
    }
}

namespace Prism.Common.PLCService.PLCCore.Model
{
    public class PLCParam : BindableBase
    {
        private object readValue;
        private Action<PLCParam> readValueChanged;

        public PLCParam(int id, string name, bool isStatus)
        {
            Id = id;
            Name = name;
            IsStatus = isStatus;
        }

        public int Id { get; }
        public string Name { get; }
        public bool IsStatus { get; }

        /// <summary>
        /// Set from the PLC side; a change calls the subscribed handlers.
        /// </summary>
        public object ReadValue
        {
            get => readValue;
            set
            {
                if (SetProperty(ref readValue, value))
                    readValueChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// What the software wrote.
        /// </summary>
        public object WriteValue { get; set; }

        public void SubscribeReadValueChanged(Action<PLCParam> handler) => readValueChanged += handler;
    }

    public class PLCAlarmModel
    {
        public ObservableCollection<string> Records { get; } = new ObservableCollection<string>();
    }
}

namespace Prism.Common.PLCService.PLCCore
{
    public class PLCCoreService
    {
        /// <summary>
        /// The machine model the host names: 0 none, 1 DF, 2 B25H.
        /// </summary>
        public static int CurrentPLC2B { get; set; }

        public static PLCCoreService Instance { get; } = new PLCCoreService();

        public bool PlatformStarted { get; set; }
        public bool UVLampOpened { get; private set; }

        /// <summary>
        /// Head beam (900005) and light beam (900006) coordinates.
        /// </summary>
        public (double, double) GetCurrentPosition()
        {
            Dictionary<int, PLCParam> dic = PLCVMService.Singleton.PLCParamsDic;
            return (Convert.ToDouble(dic[900005].ReadValue), Convert.ToDouble(dic[900006].ReadValue));
        }

        public void OpenUVLamp() => UVLampOpened = true;

        public void CloseUVLamp() => UVLampOpened = false;
    }

    public static class PLCParamService
    {
        /// <summary>
        /// The alarm records the host keeps.
        /// </summary>
        public static List<string> AlarmRecords { get; } = new List<string>();

        private static PLCAlarmModel alarmModel;

        public static bool IsValueEquals(object value, object expected) =>
            value != null && Convert.ToDouble(value) == Convert.ToDouble(expected);

        public static void InitAlarmRecords(PLCAlarmModel model)
        {
            alarmModel = model;
            AlarmRecords.ForEach(model.Records.Add);
        }

        public static void ClearAlarmRecords()
        {
            AlarmRecords.Clear();
            alarmModel?.Records.Clear();
        }

        /// <summary>
        /// A grid of the parameters: id, name, group, read value, and the value to write.
        /// </summary>
        public static FrameworkElement GetPLCUIByParams(List<PLCParam> plcParams) => new DataGrid { ItemsSource = plcParams };
    }
}
