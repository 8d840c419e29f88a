/*
 * Renders PLC warning payloads as ShowPlcStatus panels inside spBody. Each load clears the panels
 * and subscribes to PLCWarningEvent. Each payload is passed to the UI thread, where it either
 * updates the panel whose Title matches the payload's config title or adds a new panel. Unload
 * removes the subscription by its token, so each load keeps one live subscription.
 */
using CustomControlLibrary.Controls;

using Prism.Common.Event;
using Prism.Common.PLCService;
using Prism.Events;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Prism.PLC.Views
{
    /// <summary>
    /// B25H_PLCStatusView.xaml 的交互逻辑
    /// </summary>
    public partial class B25H_PLCStatusView : UserControl
    {
        private IEventAggregator eventAggregator;
        private SubscriptionToken token;

        public B25H_PLCStatusView()
        {
            InitializeComponent();
            // This reads the static field set by PLCModule.OnInitialized, so the view must be
            // constructed after the module is initialized.
            eventAggregator = PLCModule.eventAggregator;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Panels from an earlier load are discarded and rebuilt from new payloads.
            spBody.Children.Clear();

            this.token = eventAggregator.GetEvent<PLCWarningEvent>().Subscribe(pay =>
            {
                this.Dispatcher.BeginInvoke((Action)delegate ()
                {

                    // The cast expects every child of spBody to be a ShowPlcStatus. Panels are
                    // matched by title, so payloads with the same title share one panel.
                    ShowPlcStatus showPlcStatus = spBody.Children.Cast<ShowPlcStatus>().FirstOrDefault(s => s.Title == pay.Config.Title);
                    if (showPlcStatus != null)
                    {
                        // For bool data each description is rebuilt from pay.DescArray, and the
                        // StrAlarm text is added only for raised flags, so a flag that clears
                        // loses that text. For example, flags {true,false} give the first
                        // description plus the alarm text and the second description alone.
                        if (pay.DataArray is bool[])
                        {
                            showPlcStatus.DataArray = (bool[])pay.DataArray;
                            for (int i = 0; i < showPlcStatus.DataArray.Length; i++)
                            {
                                if (showPlcStatus.DataArray[i])
                                    showPlcStatus.DataDescArray[i] = $"{pay.DescArray[i]}{PLCService.GetAppRes("StrAlarm")}";
                                else
                                    showPlcStatus.DataDescArray[i] = $"{pay.DescArray[i]}";
                            }

                        }
                        else if (pay.DataArray is float[])
                        {
                            showPlcStatus.DataValue = (float[])pay.DataArray;
                        }
                    }
                    else
                    {
                        ShowPlcStatus showStatus = new ShowPlcStatus();
                        showStatus.Title = pay.Config.Title;
                        showStatus.ColumnNums = pay.Config.ColumnNum;
                        showStatus.DataDescArray = pay.DescArray;

                        // Float data only sets DataValue. Any other data type adds a panel that
                        // has just its title, column count and descriptions.
                        if (pay.DataArray is bool[])
                        {
                            bool[] dataArray = (bool[])pay.DataArray;
                            showStatus.DataArray = dataArray;
                            for (int i = 0; i < dataArray.Length; i++)
                            {
                                if (dataArray[i])
                                    showStatus.DataDescArray[i] += PLCService.GetAppRes("StrAlarm");
                            }
                        }
                        else if (pay.DataArray is float[])
                        {
                            showStatus.DataValue = (float[])pay.DataArray;
                        }

                        spBody.Children.Add(showStatus);
                    }
                });
            });
        }

        private void PLCStatusUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Loaded subscribes again on every load, so without this each reload would add another
            // handler and apply each payload more than once.
            eventAggregator.GetEvent<PLCWarningEvent>().Unsubscribe(token);
        }
    }
}
