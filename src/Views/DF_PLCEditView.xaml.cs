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
        /// Holds no content of its own.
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
