/*
 * Code-behind that only loads the XAML-defined control; its Loaded handler is empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prism.PLC.Views
{
    /// <summary>
    /// B25H_PLCEditView.xaml 的交互逻辑
    /// </summary>
    public partial class B25H_PLCEditView : UserControl
    {
        public B25H_PLCEditView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
