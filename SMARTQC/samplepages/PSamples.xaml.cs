/*
 * Shows one tab per instrument and, when a tab is selected, a table of that instrument's pending
 * tests built from lists handed in by the caller. The data constructor stores the headers,
 * instruments, QC samples and test programs; Window_Loaded then creates the tabs, naming each
 * after its instrument code. Switching tabs filters the samples to that instrument, joins each
 * sample to its matching test programs and fills a new DataGrid, or shows a placeholder label when
 * nothing matches. No data is fetched here; all filtering runs over the in-memory lists.
 */
using Model.APIModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SMARTQC
{
    /// <summary>
    /// PSamples.xaml 的交互逻辑
    /// </summary>
    public partial class PSamples : Window
    {
        #region 变量
        /// <summary>
        /// 请求API 服务端数据头
        /// </summary>
        private Dictionary<string, string> _dicHeaders = new Dictionary<string, string>();
        /// <summary>
        /// 仪器与状态集合
        /// </summary>
        private List<Instrument> _listInstruments = new List<Instrument>();
        /// <summary>
        /// QC样本Center端
        /// </summary>
        private List<QCSample> _listQcSamples = new List<QCSample>();
        /// <summary>
        /// Test programs are matched to samples by Instrument_ID and Sample_ID in the tab handler.
        /// </summary>
        private List<Model.TestProgram> _listTestProgram = new List<Model.TestProgram>();
        /// <summary>
        /// 地址存储
        /// </summary>
        private string resultAddress = "https://qcserver.example/smartqcApi//bus/qc/result/get";
        #endregion

        #region 构造
        /// <summary>
        /// With this constructor all lists stay empty, so no tabs are created.
        /// </summary>
        public PSamples()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The lists are stored as references, so changes the caller makes to them later show on
        /// the next tab switch.
        /// </summary>
        public PSamples(Dictionary<string, string> dicHeaders, List<Instrument> listInstruments, List<QCSample> listQcSamples, List<Model.TestProgram> listTestProgram)
        {
            InitializeComponent();
            this._dicHeaders = dicHeaders;
            this._listInstruments = listInstruments;
            this._listQcSamples = listQcSamples;
            this._listTestProgram = listTestProgram;
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            loadInstrument();
        }

        private void loadInstrument()
        {
            // Tabs are added in list order; each tab's Name carries the instrument code for the
            // selection handler to read back.
            if (this._listInstruments.Count > 0)
            {
                for (int i = 0; i < this._listInstruments.Count; i++)
                {
                    TabItem item = new TabItem();
                    item.Header = this._listInstruments[i].instrument_name;
                    item.Name = "instrument_" + this._listInstruments[i].instrument_code;//对应仪器编码
                    this.InstrumentsTabControl.Items.Add(item);

                }
            }
        }

        /// <summary>
        /// 切换仪器选项卡时显示该仪器的待测项目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InstrumentsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from controls inside the tabs, such as the DataGrid
            // placed there, so only events raised by the TabControl itself rebuild the content.
            if (e.Source.GetType() == typeof(TabControl))
            {
                TabItem item = this.InstrumentsTabControl.SelectedItem as TabItem;
                // Recovers the code from the "instrument_" prefix set in loadInstrument; only the
                // text between the first and second underscore is kept.
                string instrumentCode = item.Name.Split('_')[1];
                if (instrumentCode != null)
                {
                    List<QCSample> qcSampleModels = new List<QCSample>();
                    List<Model.TestProgram> tmodels = new List<Model.TestProgram>();
                    
                    
                    // Sample codes and instrument codes are compared as strings.
                    qcSampleModels = _listQcSamples.Where(x =>
                    {
                        return x.instrument_code == instrumentCode.ToString();
                    }).ToList();

                   
                    DataTable dt = new DataTable();
                    dt.Columns.Add("条码");
                    dt.Columns.Add("测试名称");
                    dt.Columns.Add("通道号");
                    // Typed as DateTime so the execution-time column holds dates rather than text.
                    dt.Columns.Add("执行时间", Type.GetType("System.DateTime"));
                    if (qcSampleModels.Count > 0)
                    {
                        for (int i = 0; i < qcSampleModels.Count; i++)
                        {
                            // A test program matches when its Instrument_ID and Sample_ID, as
                            // strings, equal the tab's instrument code and the sample's
                            // qc_sample_code, its Result_Status ends with "P" and Is_Vir_Test is
                            // false. For example, Sample_ID 12 matches qc_sample_code "12".
                            tmodels = _listTestProgram.Where(x =>
                            {
                                if (x.Instrument_ID.ToString() == instrumentCode.ToString())
                                {
                                    if (x.Sample_ID.ToString() == qcSampleModels[i].qc_sample_code)
                                    {
                                        if (x.Result_Status.EndsWith("P"))
                                        {
                                            return x.Is_Vir_Test == false;
                                        }
                                    }
                                }
                                return false;
                            }).ToList();
                            if (tmodels.Count > 0)
                            {
                                for(int j=0;j< tmodels.Count; j++)
                                {
                                    // One row per matching test program, so a sample with two
                                    // matching tests appears twice under the same barcode.
                                    DataRow dr = dt.NewRow();
                                    dr["条码"] = qcSampleModels[i].qc_sample_no;
                                    dr["测试名称"] = tmodels[j].Test_Name;
                                    dr["通道号"] = tmodels[j].Lis_Code;
                                    dr["执行时间"] =  tmodels[j].Update_Time;
                               
                                    

                                    dt.Rows.Add(dr);
                                }
                            }
                        }
                    }

                    if (dt.Rows.Count > 0)
                    {
                        // A fresh DataGrid is built on every switch, with columns generated from
                        // the DataTable's four columns.
                        DataGrid dg = new DataGrid();
                        dg.ItemsSource = dt.DefaultView;
                        item.Content = dg;
                    }
                    else
                    {
                        // Placeholder shown when no sample of this instrument has a matching test
                        // program.
                        Label noTxt = new Label
                        {
                            Content = "暂时没有数据！",
                            FontSize = 20,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Foreground = Brushes.Black,
                            Opacity = 0.5,
                        };
                        item.Content = noTxt;
                    }
                }
            }
        }
    }
}
