using System.Windows.Controls;

namespace Prism.PLC.Views
{
    /// <summary>
    /// PLCEdit.xaml 的交互逻辑
    /// </summary>
    public partial class PLCEdit : UserControl
    {
        /// <summary>
        /// Shows the view of the current machine model, from PLCEditViewModel.UIContent.
        /// </summary>
        public PLCEdit()
        {
            InitializeComponent();
        }
    }
}
