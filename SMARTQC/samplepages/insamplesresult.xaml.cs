/*
 * Shows, on one tab per instrument, today's QC results for test programs whose Result_Status ends
 * in I. The four-argument constructor supplies headers, instruments, samples and test programs.
 * Window_Loaded builds the tabs, and each tab selection rebuilds that tab's content from scratch:
 * samples for the instrument, then matching test programs, then a level test item and result list
 * fetched through the Bll classes for each program.
 */
using Bll;
using Model;
using Model.APIModel;
using Instrument = Model.APIModel.Instrument;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SMARTQC
{
    /// <summary>
    /// InSamplesResult.xaml 的交互逻辑
    /// </summary>
    public partial class InSamplesResult : Window
    {
        /// <summary>
        /// Initialized empty so the parameterless constructor gives a window with no tabs instead
        /// of failing on null lists.
        /// </summary>
        private Dictionary<string, string> _dicHeaders = new Dictionary<string, string>();
        private List<Instrument> _listInstruments = new List<Instrument>();
        private List<QCSample> _listQcSamples = new List<QCSample>();
        private List<TestProgram> _listTestProgram = new List<TestProgram>();
        private string resultAddress = "https://qc.example/smartqcApi//bus/qc/result/get";
        private string levelTestItemAddress = "https://qc.example/smartqcApi//bus/qc/levelTestItem/get";
        public InSamplesResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps references to the caller's lists, not copies, so changes the caller makes later
        /// show up on the next tab selection.
        /// </summary>
        public InSamplesResult(Dictionary<string, string> dicHeaders, List<Instrument> listInstrument, List<QCSample> listQCSample, List<TestProgram> listTestPrograms)
        {
            InitializeComponent();
            _dicHeaders = dicHeaders;
            _listInstruments = listInstrument;
            _listQcSamples = listQCSample;
            _listTestProgram = listTestPrograms;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            loadInstrument();
        }
        /// <summary>
        /// 加载仪器
        /// </summary>
        private void loadInstrument()
        {
            if (_listInstruments.Count>0)
            {
                for(int i=0;i<_listInstruments.Count;i++)
                {
                    TabItem tabItem = new TabItem();
                    tabItem.Header = _listInstruments[i].instrument_name;
                    // The code after the instrument_ prefix is read back by the selection handler;
                    // WPF accepts only identifier-like names, so a code containing '-' or a space
                    // makes this assignment throw.
                    tabItem.Name = "instrument_"+_listInstruments[i].instrument_code;
                    InstrumentsTabControl.Items.Add(tabItem);
                }
            }
        }

        private void InstrumentsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so selection changes inside a tab's DataGrid also arrive
            // here; checking the source type keeps them from reloading the tab.
            if (e.Source.GetType() == typeof(TabControl))
            {
                TabItem current = InstrumentsTabControl.SelectedItem as TabItem;
                // Takes the text between the first and second underscore, e.g. instrument_C16
                // gives C16, but instrument_AU_5800 gives only AU.
                string instrumentCode = current.Name.Split('_')[1];
                if (instrumentCode != null)
                {
                    // 根据仪器编码获取质控品编码
                    List<QCSample> tempsamples = _listQcSamples.Where(x => x.instrument_code == instrumentCode.ToString()).ToList();

                    // The grid generates its columns from these names: barcode, test name, result
                    // time, result status and result.
                    DataTable dataTable = new DataTable();
                    dataTable.Columns.Add("条码", typeof(string));
                    dataTable.Columns.Add("测试名称", typeof(string));
                    dataTable.Columns.Add("结果时间", typeof(DateTime));
                    dataTable.Columns.Add("结果状态", typeof(string));
                    dataTable.Columns.Add("结果", typeof(double));

                    if (tempsamples.Count > 0)
                    {
                        for (int i = 0; i < tempsamples.Count; i++)
                        {
                            // IDs are compared as strings with the tab's code and the sample's
                            // qc_sample_code; OutSamplesResult uses O in place of the trailing I.
                            List<TestProgram> listTestProgram = _listTestProgram.Where(x => x.Instrument_ID.ToString() == instrumentCode.ToString() && x.Sample_ID.ToString() == tempsamples[i].qc_sample_code && x.Result_Status.EndsWith("I")).ToList(); 
                            if (listTestProgram.Count > 0)
                            {
                                for (int j = 0; j < listTestProgram.Count; j++)
                                {
                                    QCLevelTestItem qCLevelTestItem = new QCLevelTestItem();
                                    // Two Bll calls per test program run synchronously on the UI
                                    // thread, so the window waits until every request for the tab
                                    // returns.
                                    qCLevelTestItem = new QcLevelTestItemBll().APIGetQCLevelTestItem(listTestProgram[j].QC_Level_Test_Item_ID, _dicHeaders);
                                    // Results are kept only when create_time, parsed with the
                                    // current culture, falls on today's local date; an unparsable
                                    // create_time throws here.
                                    List<APIResult> aPIResults = new QcResultBll().APIGetResultModelList(instrumentCode.ToString(), tempsamples[i].qc_sample_code, qCLevelTestItem.test_name_id, null, _dicHeaders).Where(x => DateTime.Parse( x.create_time).Date == DateTime.Today).ToList();

                                    if (aPIResults.Count>0)
                                    {
                                        for (int k = 0; k < aPIResults.Count; k++)
                                        {
                                            DataRow dataRow = dataTable.NewRow();
                                            dataRow["条码"] = tempsamples[i].qc_sample_no;
                                            dataRow["测试名称"] = listTestProgram[j].Test_Name;
                                            // The shown time is complete_date_time, although the
                                            // date filter used create_time.
                                            dataRow["结果时间"] = aPIResults[k].complete_date_time;
                                            dataRow["结果状态"] = aPIResults[k].comment;
                                            dataRow["结果"] = aPIResults[k].result;
                                            dataTable.Rows.Add(dataRow);
                                        }
                                    }    
                                }
                            }
                        }
                    }

                    // Any row puts a DataGrid in the tab; otherwise a centered, faded label saying
                    // there is no data yet is shown.
                    if (dataTable.Rows.Count > 0)
                    {
                        DataGrid dataGrid = new DataGrid();
                        dataGrid.ItemsSource = dataTable.DefaultView;
                        current.Content = dataGrid;
                    }
                    else
                    {
                        Label lab = new Label();
                        lab.Content = "暂时没有数据！";
                        lab.FontSize = 20;
                        lab.HorizontalAlignment = HorizontalAlignment.Center; // 水平居中
                        lab.VerticalAlignment = VerticalAlignment.Center;     // 垂直居中
                        lab.Foreground = System.Windows.Media.Brushes.Black; // 透明灰色
                        lab.Opacity = 0.5;
                        current.Content = lab;
                    }
                }
            }
        }
    }
}
