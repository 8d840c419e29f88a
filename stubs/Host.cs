// Stand-in for the host application's libraries: its services, events, settings, logs and
// dialogs, and the print board. Dialogs and logs go to the console; where the host would raise an
// event, a Raise method lets the example and the tests play that side.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Common.PLCService;
using Prism.Events;
using WAF_OnePass.Domain;
using WAF_OnePass.Domain.CoreStructs;
using WAF_OnePass.Domain.EventArgs;

namespace Prism.Common
{
    public static class RegionConst
    {
        public const string JobTabRegion = "JobTabRegion";
    }
}

namespace Prism.Common.Event
{
    public class ClickAutoCleanEvent : PubSubEvent { }

    public class ClickPLCCommandEvent : PubSubEvent<PLCCommand> { }

    public class OnStartIdleTimerEvent : PubSubEvent { }

    public class OnStopIdleTimerEvent : PubSubEvent { }

    public class PrinterStatusChangedEvent : PubSubEvent<PrinterStatus> { }

    public class ClickAutoFlashEventcs : PubSubEvent { }

    public class OnPlcStatusChangedEvent : PubSubEvent<PLCReportStatus> { }

    public class PLCWarningStopPrintEvent : PubSubEvent<PLCWarningPayload> { }

    public class PLCWarningEvent : PubSubEvent<PLCWarningPayload> { }

    public class PLCConnectFailEvent : PubSubEvent { }

    /// <summary>
    /// Payload: the current position, head beam then light beam.
    /// </summary>
    public class OnMoveEndEvent : PubSubEvent<(double, double)> { }

    /// <summary>
    /// A group of controller alarms or values: DataArray is a bool[] or a float[] whose indexes
    /// match DescArray.
    /// </summary>
    public class PLCWarningPayload
    {
        public (string Title, int ColumnNum) Config { get; set; }
        public object DataArray { get; set; }
        public string[] DescArray { get; set; }
    }
}

namespace Prism.Common.Util
{
    /// <summary>
    /// Hands out the events of the host's one aggregator, which the host sets at start.
    /// </summary>
    public static class EventHelper
    {
        public static IEventAggregator EventAggregator { get; set; }

        public static T GetEvent<T>() where T : EventBase, new() => EventAggregator.GetEvent<T>();
    }

    /// <summary>
    /// Runs its action once, ts after Start; Start again restarts it.
    /// </summary>
    public class OneTimeTimer
    {
        private readonly Timer timer;

        public TimeSpan ts { get; set; }

        public OneTimeTimer(Action action, TimeSpan ts)
        {
            this.ts = ts;
            timer = new Timer(_ => action());
        }

        public void Start() => timer.Change(ts, Timeout.InfiniteTimeSpan);

        public void Stop() => timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
    }

    /// <summary>
    /// The values the host reads from its config file, held here as plain properties.
    /// </summary>
    public static class ConfigReader
    {
        public static bool IgnoreAutoFlashValue { get; set; }
        public static double AutoFlashTimeValue { get; set; } = 3000;
        public static TimeSpan IdleTime { get; set; }

        public static bool IgnoreAutoFlash() => IgnoreAutoFlashValue;

        /// <summary>Milliseconds.</summary>
        public static double AutoFlashTime() => AutoFlashTimeValue;

        public static TimeSpan MoveToWaitingPositionWhenIdelTime() => IdleTime;
    }
}

namespace BYHXLog
{
    /// <summary>
    /// Writes to the console and keeps the last message.
    /// </summary>
    public class BYHXLogger
    {
        private readonly string name;

        public BYHXLogger(string name)
        {
            this.name = name;
        }

        public string LastMessage { get; private set; }

        public void LogInfo(string message) => Write("INFO", message);

        public void LogWarn(string message) => Write("WARN", message);

        private void Write(string level, string message)
        {
            LastMessage = message;
            Console.WriteLine($"[{name}] {level} {message}");
        }
    }
}

namespace Prism.Common.Log
{
    public static class LogManager
    {
        public static BYHXLog.BYHXLogger PlatformLogger { get; } = new BYHXLog.BYHXLogger("Platform");
        public static BYHXLog.BYHXLogger PLCLogger { get; } = new BYHXLog.BYHXLogger("PLC");
        public static BYHXLog.BYHXLogger WarningLogger { get; } = new BYHXLog.BYHXLogger("Warning");
    }
}

namespace Prism.Resource.Dialog
{
    public static class DialogHelper
    {
        public static string LastMessage { get; set; }

        /// <summary>
        /// isResKey: the message is a resource key (false: plain text); shown as it is here.
        /// </summary>
        public static void ShowJobMessage(string message, bool isResKey = true)
        {
            LastMessage = message;
            Console.WriteLine($"[Dialog] {message}");
        }
    }
}

namespace Domain.SystemSetting
{
    /// <summary>
    /// The application settings, loaded from and saved to a JSON file beside the program.
    /// </summary>
    public class AppSetting
    {
        public static string FilePath => Path.Combine(AppContext.BaseDirectory, "AppSetting.json");

        public static AppSetting Instance { get; } = File.Exists(FilePath)
            ? JsonSerializer.Deserialize<AppSetting>(File.ReadAllText(FilePath))
            : new AppSetting();

        public SiemensPLCSetting SiemensPLC { get; set; } = new SiemensPLCSetting();

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Instance));
    }

    public class SiemensPLCSetting
    {
        public string Ip { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 502;
    }
}

namespace WAF_OnePass.Applications.Controllers
{
    public class SystemSettingController
    {
        /// <summary>
        /// Raised before a print starts; a false from any handler holds the job back.
        /// </summary>
        public event Func<bool> BeforePrintFile;

        public bool PlcWarningIconShown { get; set; }

        public bool RaiseBeforePrintFile() =>
            BeforePrintFile == null || BeforePrintFile.GetInvocationList().Cast<Func<bool>>().All(h => h());

        /// <summary>
        /// The print board flashes for ms milliseconds, then done is called.
        /// </summary>
        public void StartAutoFlash(int ms, Action done) => Task.Delay(ms).ContinueWith(_ => done());

        public void ShowPlcWarningIcon() => PlcWarningIconShown = true;
    }
}

namespace WAF_OnePass.Applications.Services
{
    public class PrinterStatusService
    {
        public JetStatusEnum CurrentStatus { get; set; }
        public bool IsPause { get; set; }

        public event Action<float> SpeedChanged;

        public void RaiseSpeedChanged(float speed) => SpeedChanged?.Invoke(speed);
    }

    public class PrintModeService
    {
        public PrintMode ActivePrintMode { get; set; } = new PrintMode();
    }

    public class FileService
    {
        /// <summary>
        /// The last action the print queue was told to take; null before any.
        /// </summary>
        public object LastAction { get; private set; }

        public ICommand PauseResumeCommand => new DelegateCommand<object>(action => LastAction = action);
    }

    public class SystemSettingService
    {
        public SystemSetting SystemSetting { get; set; } = new SystemSetting();
    }
}

namespace WAF_OnePass.Domain
{
    public class PrintMode
    {
        public int UVLightPower { get; set; }
        public float UVOnSpeed { get; set; }
    }

    public class SystemSetting
    {
        public PrinterSetting PrinterSetting { get; set; } = new PrinterSetting();
    }

    public class PrinterSetting
    {
        public FlashParamSetting ManualFlashParamSetting { get; set; } = new FlashParamSetting();
    }

    public class FlashParamSetting
    {
        public float BrutePeriod { get; set; }

        /// <summary>Seconds.</summary>
        public float BruteDuration { get; set; } = 1.5f;
    }
}

namespace WAF_OnePass.Domain.CInterface
{
    /// <summary>
    /// The print board's interface; keeps the flash parameters last applied.
    /// </summary>
    public static class CoreInterfaceAgent
    {
        /// <summary>
        /// Null while the board runs the system setting's own parameters.
        /// </summary>
        public static FlashParamSetting AppliedFlashParam { get; private set; }

        /// <summary>
        /// Returns 0 when the board refuses the parameters.
        /// </summary>
        public static int SetSinglePassYaTaoUserParam(SystemSetting systemSetting, FlashParamSetting flashParamSetting = null)
        {
            AppliedFlashParam = flashParamSetting;
            return 1;
        }
    }
}

namespace WAF_OnePass.Domain.CoreStructs
{
    public enum JetStatusEnum
    {
        Ready,
        Printing,
        PrintOne,
    }

    public enum PrintActionType
    {
        ActualPausing = 1,
    }
}

namespace WAF_OnePass.Domain.EventArgs
{
    public enum PrinterStatus
    {
        Ready,
        Printing,
    }
}
