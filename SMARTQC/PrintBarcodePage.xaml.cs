/*
 * Lets the user pick an instrument, tick its QC samples in a grid and print one Code 39 barcode
 * label per ticked sample. Page_Loaded builds the request headers and fills the instrument list,
 * and selecting an instrument loads that instrument's samples into dgSamples through the same
 * headers. Print walks the grid rows and, for each checked row, sets the shared strInfor text and
 * barcode data before starting a PrintDocument, whose PrintPage handler draws both at positions
 * taken from configuration. The automation and configuration properties must be assigned before
 * the page loads or prints, since both are dereferenced without checks.
 */
using IDAutomation.Windows.Forms.LinearBarCode;
using Model.APIModel;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SMARTQC
{
    /// <summary>
    /// PrintBarcodePage.xaml 的交互逻辑
    /// </summary>
    public partial class PrintBarcodePage : System.Windows.Controls.Page
    {
        #region 变量
        /// <summary>
        /// Supplies automation_code for the request headers and the instrument query, and
        /// automation_name for the label text; it must be set before Page_Loaded runs.
        /// </summary>
        public Automation automation { get; set; }
        /// <summary>
        /// Supplies the label's font size and the text and barcode coordinates read in
        /// PrintDocumentOnPrintPage; it must be set before Print is called.
        /// </summary>
        public Model.Configuration configuration { get; set; }
        /// <summary>
        /// Label text for the sample being printed, written in Print just before each pd.Print()
        /// call and read by PrintDocumentOnPrintPage.
        /// </summary>
        public string strInfor;
        private readonly Bll.QcSampleBll qcSampleBll = new Bll.QcSampleBll();
        private readonly Bll.InstrumentBll instrumentBll = new Bll.InstrumentBll();
        /// <summary>条码</summary>
        private Barcode barcode = new Barcode();
        /// <summary>
        /// 读取接口方式的访问头
        /// <para>包含了AutomationCode以及TokenKey</para> 
        /// </summary>
        public Dictionary<string, string> dicGetHeaders = new Dictionary<string, string>();///读取数据的访问头
        #endregion

        #region 构造
        /// <summary>
        /// The barcode is configured once here and reused for every label; only DataToEncode
        /// changes per sample.
        /// </summary>
        public PrintBarcodePage()
        {
            InitializeComponent();
            this.InitializeBarcode();
        }
        #endregion

        #region 设置界面字体大小
        public void SetFontSize(bool isFullScreen)
        {
            // Full-screen mode uses size 16 and windowed mode size 14, applied to the list, grid
            // and context menu items alike.
            double fs = isFullScreen ? 16 : 14;
            this.gbInstruments.FontSize = fs;
            this.lstIns.FontSize = fs;
            this.dgSamples.FontSize = fs;
            this.dgmenu.FontSize = fs;
            this.menuSelectAll.FontSize = fs;
            this.menuUnselectAll.FontSize = fs; 
        }
        #endregion 

        #region 条码初始化
        private void InitializeBarcode()
        {
            // Code39C with a narrow-to-wide ratio of "1" and ShowText true, so the encoded sample
            // number is also printed under the bars.
            this.barcode.SymbologyID = IDAutomation.Windows.Forms.LinearBarCode.Barcode.Symbologies.Code39C;//打印类型名称
            this.barcode.NarrowToWideRatio = "1";
            this.barcode.ShowText = true;
        }
        #endregion

        /// <summary>
        /// Runs when an instrument is picked; a cleared selection gives null and leaves the grid
        /// showing the previous instrument's samples.
        /// </summary>
        private void lstIns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Instrument instrumentModel = new Instrument();//组合框中选中的仪器对象
            instrumentModel = (Instrument)this.lstIns.SelectedItem;
            if (instrumentModel != null)
            {
                List<QCSample> qcSampleModels = new List<QCSample>();
                //查找QC样本表通过仪器Id
                Bll.QcSampleBll bll = new Bll.QcSampleBll();
                // Samples are fetched by instrument_code with the headers built in Page_Loaded and
                // sorted by qc_sample_no, so grid row order follows the sample number.
                qcSampleModels = bll.APIGetQCSamples(instrumentModel.instrument_code, dicGetHeaders).OrderBy(x => x.qc_sample_no).ToList();
                this.dgSamples.ItemsSource = qcSampleModels;
            }
        }

        //打印
        public void Print()
        {
            // Every checked row's sample is printed as its own PrintDocument, so three checked
            // rows give three separate print jobs.
            Instrument imodel = (Instrument)this.lstIns.SelectedItem;
            List<QCSample> selectedSamples = new List<QCSample>();
            QCSample sample = new QCSample();
            for (int i = 0; i < this.dgSamples.Items.Count; i++)
            {
                // Only rows that have a generated container are examined; a null container leaves
                // that row out of both printing and the selected count.
                DependencyObject dependencyObject = this.dgSamples.ItemContainerGenerator.ContainerFromIndex(i);
                sample = (QCSample)this.dgSamples.Items[i];
                DataGridRow r = (DataGridRow)dependencyObject;
                if (r != null)
                {
                    // The first grid column is expected to hold a CheckBox; the cast fails if its
                    // cell content is any other element.
                    FrameworkElement element = this.dgSamples.Columns[0].GetCellContent(r);
                    if (element != null)
                    {
                        bool? isChecked = ((CheckBox)(element)).IsChecked;
                        if (isChecked == true)
                        {
                            selectedSamples.Add(sample);
                            // The text and barcode data are set on fields before pd.Print() so the
                            // PrintPage handler, which gets only the event args, can read them.
                            this.strInfor = string.Format("{0}\n\r名称:{1}  仪器:{2} \n\r 次数:{3} {4}:{5} \n\r分注时间:{6}", automation.automation_name, sample.qc_sample_name, imodel.instrument_name, sample.run_max, sample.comments, sample.comments, DateTime.Now.ToString());
                            this.barcode.DataToEncode = sample.qc_sample_no;//条码数据要打印
                            PrintDocument pd = new PrintDocument();
                            pd.DocumentName = "Printing a Barcode";
                            pd.PrintPage += new PrintPageEventHandler(this.PrintDocumentOnPrintPage);
                            pd.Print();
                        }
                    }
                }
            }
            // Shown when no row was checked, which includes an empty grid or no instrument
            // selected.
            if (selectedSamples.Count <= 0)
            {
                System.Windows.MessageBox.Show("没有选任何样本");
            }
        }

        //打印c处理
        private void PrintDocumentOnPrintPage(object sender, PrintPageEventArgs ppea)
        {
            // Text and barcode are drawn on the same page at independent coordinates, so both
            // positions must be tuned together in configuration to avoid overlap.
            Graphics grfx = ppea.Graphics;
            //在Graphics里绘制字符串
            grfx.DrawString(this.strInfor, new Font("Arial", (float)configuration.Font_Size), System.Drawing.Brushes.Black, (float)configuration.Infor_X, (float)configuration.Infor_Y);
            //Graphics里绘制条码
            this.barcode.PaintOnGraphics(grfx, (float)configuration.Barcode_X, (float)configuration.Barcode_Y);
        }

        /// <summary>
        /// Skips loading entirely when automation_code is null, leaving the instrument list empty.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (automation.automation_code != null)
            {
                // Clearing first keeps Add from throwing on duplicate keys if the page is loaded
                // more than once.
                dicGetHeaders.Clear();
                dicGetHeaders.Add("key_data", ConfigurationManager.AppSettings["tokenkey"]);
                dicGetHeaders.Add("automationcode", automation.automation_code);
                //查找当前组合下的仪器列表
                List<Instrument> imodels = new List<Instrument>();
                // automation_code must be a numeric string; Int32.Parse throws otherwise.
                // Instruments are listed in creation order.
                imodels = instrumentBll.APIGetInstruments(Int32.Parse(automation.automation_code), dicGetHeaders).OrderBy(x => x.create_time).ToList();
                this.lstIns.ItemsSource = imodels;
                this.lstIns.DisplayMemberPath = "instrument_name";
            }
        }

        /// <summary>
        /// Select-all handler: checks every generated row's first-column CheckBox and leaves
        /// already-checked ones as they are.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < dgSamples.Items.Count; i++)
            {
                DependencyObject dependencyObject = this.dgSamples.ItemContainerGenerator.ContainerFromIndex(i);
                DataGridRow r = (DataGridRow)dependencyObject;
                if (r != null)
                {
                    FrameworkElement element = this.dgSamples.Columns[0].GetCellContent(r);
                    if (element != null)
                    {
                        CheckBox x = (CheckBox)(element);
                        if (x.IsChecked == false) x.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Unselect-all handler: clears every generated row's first-column CheckBox, mirroring the
        /// select-all loop.
        /// </summary>
        private void MenuItemUnCheck_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < dgSamples.Items.Count; i++)
            {
                DependencyObject dependencyObject = this.dgSamples.ItemContainerGenerator.ContainerFromIndex(i);
                DataGridRow r = (DataGridRow)dependencyObject;
                if (r != null)
                {
                    FrameworkElement element = this.dgSamples.Columns[0].GetCellContent(r);
                    if (element != null)
                    {
                        CheckBox x = (CheckBox)(element);
                        if (x.IsChecked == true) x.IsChecked = false;
                    }
                }
            }
        }
    }
}
