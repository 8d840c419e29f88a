using System.Windows;
using System.Windows.Controls;

namespace Prism.PLC.Views
{
    /// <summary>
    /// DF_PLCStatusView.xaml 的交互逻辑
    /// </summary>
    public partial class DF_PLCStatusView : UserControl
    {

        /// <summary>
        /// Shows DF_PLCStatusViewModel.UIContent; the view model is its DataContext, set in the XAML.
        /// </summary>
        public DF_PLCStatusView()
        {
            InitializeComponent();
        }
    }
}
