using System.Windows;
using System.Windows.Controls;

namespace Prism.PLC.Views
{
    /// <summary>
    /// DF_PLCEditView.xaml 的交互逻辑
    /// </summary>
    public partial class DF_PLCEditView : UserControl
    {
        /// <summary>
        /// Shows DF_PLCEditViewModel, its DataContext set in the XAML: the parameters, the alarm
        /// records, and the connect and clear-alarm buttons.
        /// </summary>
        public DF_PLCEditView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
