// Stand-in for the host's WPF controls: plain WPF elements that show what they are given.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Prism.Common.PLCService;

namespace CustomControlLibrary.Controls
{
    /// <summary>
    /// Edits the PLC's config parameters.
    /// </summary>
    public class EditPlcParam : DataGrid
    {
        public EditPlcParam()
        {
            ItemsSource = PLCVMService.Singleton.PLCConfigParams;
        }
    }

    /// <summary>
    /// A titled panel of ColumnNums columns, one entry per description: red where DataArray is
    /// true, with the DataValue beside it where there are values.
    /// </summary>
    public class ShowPlcStatus : GroupBox
    {
        private bool[] dataArray;
        private float[] dataValue;

        public string Title
        {
            get => Header as string;
            set => Header = value;
        }

        public int ColumnNums { get; set; } = 1;

        public string[] DataDescArray { get; set; }

        public bool[] DataArray
        {
            get => dataArray;
            set { dataArray = value; Redraw(); }
        }

        public float[] DataValue
        {
            get => dataValue;
            set { dataValue = value; Redraw(); }
        }

        /// <summary>
        /// Deferred, so descriptions changed right after a set are shown too.
        /// </summary>
        private void Redraw() => Dispatcher.BeginInvoke((Action)delegate
        {
            UniformGrid grid = new UniformGrid { Columns = Math.Max(1, ColumnNums) };
            for (int i = 0; i < DataDescArray.Length; i++)
            {
                grid.Children.Add(new TextBlock
                {
                    Text = dataValue != null ? $"{DataDescArray[i]}: {dataValue[i]}" : DataDescArray[i],
                    Foreground = dataArray != null && dataArray[i] ? Brushes.Red : Brushes.Black,
                });
            }
            Content = grid;
        });
    }
}
