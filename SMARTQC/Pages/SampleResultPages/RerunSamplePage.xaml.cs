/*
 * Lets the user pick instruments, QC samples and individual tests, then resubmits them as rerun
 * tasks through the business layer. Page_Loaded fills the instrument list using request headers
 * built from the automation code. Selecting an instrument loads its enabled samples, and selecting
 * a sample loads its enabled tests into a checkbox grid. Rerun chooses a path from how many
 * instruments and samples are selected and asks the user to confirm. It then gathers (instrument
 * code, sample code, test) tuples and hands them to PostRunTasks, which posts them one by one
 * while an optional StartupLoader shows progress.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Bll;
using Common;
using Model;
using Model.APIModel;
using NLog;


namespace SMARTQC
{
    /// <summary>
    /// RerunSamplePage.xaml 的交互逻辑
    /// </summary>
    public partial class RerunSamplePage : Page
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set by the caller before the page loads. Page_Loaded reads only its automation_code,
        /// which must parse as an int.
        /// </summary>
        public Model.APIModel.Automation automation = new Model.APIModel.Automation();
        /// <summary>
        /// Snapshot of the selected instruments, taken on the UI thread in Rerun so that RerunQc
        /// can read it from the worker task without touching the ListBox.
        /// </summary>
        private List<Model.APIModel.Instrument> InsList = new List<Model.APIModel.Instrument>();
        /// <summary>
        /// Holds the instrument last selected. The one-instrument rerun paths and their completion
        /// messages read it.
        /// </summary>
        private Model.APIModel.Instrument Ins = new Model.APIModel.Instrument();
        /// <summary>
        /// Snapshot of the selected samples for RerunQcOneMulitySamples, filled on the UI thread
        /// before the task starts.
        /// </summary>
        private List<Model.APIModel.QCSample> samples = new List<Model.APIModel.QCSample>();
        /// <summary>
        /// Holds the tests currently shown in the grid and is replaced on each sample selection.
        /// </summary>
        private List<TestProgram> listTestProgram = new List<TestProgram>();
        public RerunSamplePage()
        {
            InitializeComponent();
        }

        public void SetFontSize(bool isFullScreen)
        {
            // Uses 16 in full-screen mode and 14 otherwise, applied to both lists, the grid and
            // its context menu items.
            var fontSize = isFullScreen ? 16 : 14;
            gbInstruments.FontSize = fontSize;
            lstIns.FontSize = fontSize;
            gbQCSamples.FontSize = fontSize;
            lstQCSample.FontSize = fontSize;
            dgTsetName.FontSize = fontSize;
            dgmenu.FontSize = fontSize;
            menuSelectAll.FontSize = fontSize;
            menuUnselectAll.FontSize = fontSize;
        }

        private void lstIns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With several instruments selected, SelectedItem is the first one, so the sample list
            // shows only that instrument's samples. Rerun reads SelectedItems instead.
            Ins = (Model.APIModel.Instrument)lstIns.SelectedItem;
            if (Ins != null)
            {
                // Samples are fetched by instrument code and ordered by qc_sample_no, and disabled
                // ones are dropped before binding.
                var list = new QcSampleBll().APIGetQCSamples(Ins.instrument_code, dicGetHeaders).OrderBy(x => x.qc_sample_no).ToList();
                list = list.Where(x => x.enable).ToList();
                lstQCSample.ItemsSource = list;
                lstQCSample.DisplayMemberPath = "qc_sample_no";
                // The list shows qc_sample_no as text while its selected value is qc_sample_code.
                lstQCSample.SelectedValuePath = "qc_sample_code";
            }
            else
            {
                lstQCSample.ItemsSource = null;
            }
        }

        private void LstQCSample_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Model.APIModel.QCSample qc = (Model.APIModel.QCSample)lstQCSample.SelectedItem;
            if (qc != null)
            {
                listTestProgram = new List<TestProgram>();
                // All tests of the instrument are fetched and narrowed to enabled ones whose
                // Sample_ID equals the parsed sample code. For a sample with only_send_vir set,
                // tests without Is_Vir_Test are dropped too. Both branches order by Create_Time,
                // then clientOrder.
                if (qc.only_send_vir)
                {
                    listTestProgram = new TestProgramBll().APIGetListTestProgram(int.Parse(qc.instrument_code), "", dicGetHeaders).Where(x => x.Enable && x.Sample_ID == int.Parse(qc.qc_sample_code) && x.Is_Vir_Test).ToList().OrderBy(x => x.Create_Time).ThenBy(x => x.clientOrder).ToList();
                    dgTsetName.ItemsSource = listTestProgram;
                }
                else
                {
                    listTestProgram = new TestProgramBll().APIGetListTestProgram(int.Parse(qc.instrument_code), "", dicGetHeaders).Where(x => x.Enable && x.Sample_ID == int.Parse(qc.qc_sample_code)).ToList().OrderBy(x => x.Create_Time).ThenBy(x => x.clientOrder).ToList();
                    dgTsetName.ItemsSource = listTestProgram;
                }
            }
            else
            {
                // With no sample selected the grid is empty, so Rerun's single-sample path finds
                // nothing checked.
                dgTsetName.ItemsSource = null;
            }
        }



        /// <summary>
        /// Checks the first-column checkbox of every row. Rows whose container has not been
        /// generated return null from ContainerFromIndex and are left as they are. The first
        /// column's cell content must be a CheckBox, or the cast throws.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < dgTsetName.Items.Count; i++)
            {

                DataGridRow DataGridRow = (DataGridRow)this.dgTsetName.ItemContainerGenerator.ContainerFromIndex(i);

                if (DataGridRow != null)
                {
                    FrameworkElement element = this.dgTsetName.Columns[0].GetCellContent(DataGridRow);
                    if (element != null)
                    {
                        CheckBox check = (CheckBox)element;
                        if (check.IsChecked == false)
                        {
                            check.IsChecked = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Unchecks the same checkboxes under the same row conditions as MenuItem_Click.
        /// </summary>
        private void MenuItemUnCheck_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < dgTsetName.Items.Count; i++)
            {

                DataGridRow DataGridRow = (DataGridRow)this.dgTsetName.ItemContainerGenerator.ContainerFromIndex(i);

                if (DataGridRow != null)
                {
                    FrameworkElement element = this.dgTsetName.Columns[0].GetCellContent(DataGridRow);
                    if (element != null)
                    {
                        CheckBox check = (CheckBox)element;
                        if (check.IsChecked == true)
                        {
                            check.IsChecked = false;
                        }
                    }
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing loads when OnlyPrintBarcode is true (default false) or no automation code
            // was set, which leaves the instrument list empty.
            if (!Common.Utils.GetConfig<bool>("OnlyPrintBarcode", false) && this.automation.automation_code != null)
            {
                // Headers are rebuilt on each load because Dictionary.Add throws on a key that is
                // already present.
                dicGetHeaders.Clear();
                dicGetHeaders.Add("key_data", ConfigurationManager.AppSettings["tokenkey"]);
                dicGetHeaders.Add("automationcode", automation.automation_code);
                // Instruments are listed in create_time order.
                var list = new InstrumentBll().APIGetInstruments(int.Parse(automation.automation_code), dicGetHeaders).OrderBy(x => x.create_time).ToList();
                lstIns.ItemsSource = list;
                lstIns.DisplayMemberPath = "instrument_name";
            }
        }

        /// <summary>
        /// Request headers shared by every API call on this page, including calls made from worker
        /// tasks. They hold content only after Page_Loaded has run.
        /// </summary>
        public Dictionary<string, string> dicGetHeaders = new Dictionary<string, string>();

        /// <summary>
        /// Entry point for the rerun action, which branches on selection counts. More than one
        /// instrument reruns all enabled samples of each and ignores the sample selection. One
        /// instrument with no sample, several samples or one sample reruns all its samples, the
        /// chosen samples, or only the tests checked in the grid. With no instrument selected no
        /// branch matches and nothing happens. The optional loader is shown only after the user
        /// confirms.
        /// </summary>
        public void Rerun(StartupLoader startupLoader = null)
        {
            if (lstIns.SelectedItems.Count > 1)
            {
                // Builds the name list for the confirmation text, each name followed by a
                // full-width comma.
                string insNames = "";
                for (int j = 0; j < lstIns.SelectedItems.Count; j++)
                {
                    insNames += ((Model.APIModel.Instrument)lstIns.SelectedItems[j]).instrument_name + "，";
                }
                //重做确认
                var res = MessageBox.Show(String.Format("您选择了{0} 台仪器,分别是{1}，如果选是，会重做这些仪器下所有质控，您确认吗？", lstIns.SelectedItems.Count, insNames), "重做确认！", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    InsList = new List<Model.APIModel.Instrument>();
                    for (int j = 0; j < lstIns.SelectedItems.Count; j++)
                    {
                        Model.APIModel.Instrument item = (Model.APIModel.Instrument)lstIns.SelectedItems[j];
                        InsList.Add(item);
                    }
                    
                    // Show loading animation
                    if (startupLoader != null)
                    {
                        startupLoader.Show();
                    }
                    
                    // Lookups and submissions run on a thread-pool task so the UI thread stays
                    // free. From there on, dialogs are raised through the application dispatcher.
                    Task.Run(() => {
                        RerunQc(startupLoader);
                    });
                }
            }
            else if (lstIns.SelectedItems.Count == 1 & lstQCSample.SelectedItems.Count == 0) //单个仪器下所有质控
            {
                var res = MessageBox.Show("您选择了【" + ((Model.APIModel.Instrument)lstIns.SelectedItems[0]).instrument_name + "】这台仪器下所有质控品重做，如果选是，会重做此仪器下所有质控，您确认吗？", "重做确认！", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    Ins = (Model.APIModel.Instrument)lstIns.SelectedItem;
                    
                    // Show loading animation
                    if (startupLoader != null)
                    {
                        startupLoader.Show();
                    }
                    
                    Task.Run(() => {
                        RerunQcOneIns(startupLoader);
                    });
                }
            }
            else if (lstIns.SelectedItems.Count == 1 & lstQCSample.SelectedItems.Count > 1)
            {
                var res = MessageBox.Show("您选择了【" + ((Model.APIModel.Instrument)lstIns.SelectedItems[0]).instrument_name + "】这台仪器下多个质控品重做，如果选是，会重做此仪器下所选择的多个质控，您确认吗？", "重做确认！", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    Ins = (Model.APIModel.Instrument)lstIns.SelectedItem;
                    samples = new List<Model.APIModel.QCSample>();
                    for (int j = 0; j < lstQCSample.SelectedItems.Count; j++)
                    {
                        this.samples.Add((Model.APIModel.QCSample)lstQCSample.SelectedItems[j]);
                    }
                    
                    // Show loading animation
                    if (startupLoader != null)
                    {
                        startupLoader.Show();
                    }

                    Task.Run(() =>
                    {
                        RerunQcOneMulitySamples(startupLoader);
                    });
                }
            }
            else if (lstIns.SelectedItems.Count == 1 & lstQCSample.SelectedItems.Count == 1)
            {
                var res = MessageBox.Show("您选择了【" + ((Model.APIModel.Instrument)lstIns.SelectedItems[0]).instrument_name + "】这台仪器下【" + ((Model.APIModel.QCSample)lstQCSample.SelectedItems[0]).qc_sample_name + "】个质控品重做，如果选是，会重做这仪个器下此质控，您确认吗？", "重做确认！", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    Ins = (Model.APIModel.Instrument)lstIns.SelectedItem;
                    Model.APIModel.QCSample qc = (Model.APIModel.QCSample)lstQCSample.SelectedItem;
                    
                    // Show loading animation
                    if (startupLoader != null)
                    {
                        startupLoader.Show();
                        startupLoader.UpdateStatus("正在准备重做任务...", 0);
                    }
                    
                    // Unlike the other paths, this one reads the grid on the UI thread and takes
                    // its tests from the rows the user checked.
                    List<TestProgram> list = new List<TestProgram>();
                    TestProgram t = new TestProgram();
                    
                    // Step 1: Analyzing selected tests
                    if (startupLoader != null)
                    {
                        startupLoader.UpdateStatus("正在检查选中的测试项目...", 10);
                    }
                    
                    // Each row's bound test is kept only if its row container exists and its
                    // first-column checkbox is checked. When the sample has only_send_vir set,
                    // non-virtual tests are skipped even if checked.
                    for (int j = 0; j < dgTsetName.Items.Count; j++)
                    {
                        var item = dgTsetName.ItemContainerGenerator.ContainerFromIndex(j);
                        t = (TestProgram)dgTsetName.Items[j];
                        
                        DataGridRow DataGridRow = (DataGridRow)item;
                    
                        if (DataGridRow != null)
                        {
                            FrameworkElement element = this.dgTsetName.Columns[0].GetCellContent(DataGridRow);
                            if (element != null)
                            {
                                CheckBox check = (CheckBox)element;
                                if (check.IsChecked == true)
                                {
                                    if (qc.only_send_vir)
                                    {
                                        if (t.Is_Vir_Test)
                                        {
                                            list.Add(t);
                                        }
                                    }
                                    else
                                    {
                                        list.Add(t);
                                    }
                                }
                            }
                        }
                    }

                    // An empty selection is reported before the channel check, so only one message
                    // appears.
                    if (list.Count <= 0)
                    {
                        startupLoader?.Hide();
                        MessageBox.Show("没有选任何测试");
                        return;
                    }
                    else
                    {
                        // Any chosen test with a null or empty Lis_Code cancels the whole
                        // submission, and none are posted.
                        var tempList = list.Where(o => o.Lis_Code == null || o.Lis_Code == "").ToList();
                        if (tempList.Count > 0)
                        {
                            startupLoader?.Hide();
                            MessageBox.Show("通道号为空，请检查");
                            return;
                        }
                        else
                        {
                            string doneMsg = "完成重做" + Ins.instrument_name + "下" + qc.qc_sample_name + "的质控任务";
                            // Pairs each test with the instrument and sample codes in the tuple
                            // shape PostRunTasks expects.
                            var testList = list.Select(p => (Ins.instrument_code, qc.qc_sample_code, p)).ToList();
                            // Not awaited, so Rerun returns while submission continues.
                            // PostRunTasks handles its own errors and hides the loader.
                            Task.Run(() => PostRunTasks(startupLoader, testList, doneMsg));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 多台仪器下所有质控重做
        /// </summary>
        private void RerunQc(StartupLoader startupLoader)
        {
            // Samples are fetched inside the delegate so the per-instrument lookups run on the
            // worker thread. Enabled samples of all instruments are flattened into one list.
            RerunSamples(startupLoader, () => InsList.SelectMany(i => new QcSampleBll().APIGetQCSamples(i.instrument_code, dicGetHeaders).Where(x => x.enable)).ToList(), "完成重做" + InsList.Count + "台仪器下所有质控任务");
        }

        /// <summary>
        /// 单个仪器下所有质控重做
        /// </summary>
        private void RerunQcOneIns(StartupLoader startupLoader)
        {
            // Same as RerunQc but for the single instrument held in Ins.
            RerunSamples(startupLoader, () => new QcSampleBll().APIGetQCSamples(Ins.instrument_code, dicGetHeaders).Where(x => x.enable).ToList(), "完成重做" + Ins.instrument_name + "下所有质控任务");
        }

        /// <summary>
        /// 单个仪器下所选多个质控重做
        /// </summary>
        private void RerunQcOneMulitySamples(StartupLoader startupLoader)
        {
            // Uses the sample snapshot taken in Rerun, so samples are not fetched again.
            RerunSamples(startupLoader, () => samples, "完成重做" + Ins.instrument_name + "下" + samples.Count + "个质控品的质控任务");
        }

        /// <summary>
        /// 重做各质控品下所有启用的测试（仅发虚拟测试的质控品只重做虚拟测试）
        /// </summary>
        private void RerunSamples(StartupLoader startupLoader, Func<List<Model.APIModel.QCSample>> getSamples, string doneMsg)
        {
            // Each tuple is (instrument code, sample code, test), the same shape the single-sample
            // path builds.
            var testList = new List<(string, string, TestProgram)>();
            try
            {
                startupLoader?.UpdateStatus("正在检查质控品的测试项目...", 10);
                foreach (var qc in getSamples())
                {
                    // Keeps enabled tests of this sample. The clause (!only_send_vir ||
                    // Is_Vir_Test) lets every test through for an ordinary sample but only virtual
                    // tests for an only_send_vir sample. int.Parse throws on non-numeric codes,
                    // and the catch below reports that.
                    var tests = new TestProgramBll().APIGetListTestProgram(int.Parse(qc.instrument_code), "", dicGetHeaders).Where(x => x.Enable && x.Sample_ID == int.Parse(qc.qc_sample_code) && (!qc.only_send_vir || x.Is_Vir_Test)).OrderBy(x => x.Create_Time).ThenBy(x => x.clientOrder);
                    testList.AddRange(tests.Select(t => (qc.instrument_code, qc.qc_sample_code, t)));
                }
            }
            catch (Exception ex)
            {
                // A failure in any lookup abandons the whole rerun before anything is posted.
                startupLoader?.Hide();
                logger.Error(ex, "读取重做测试项目时发生错误");
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show("重做任务时发生错误: " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error));
                return;
            }
            // An empty list takes priority. Otherwise a single test with an empty Lis_Code blocks
            // all of them.
            string error = testList.Count <= 0 ? "没有可重做的测试" : testList.Any(o => string.IsNullOrEmpty(o.Item3.Lis_Code)) ? "通道号为空，请检查" : null;
            if (error != null)
            {
                startupLoader?.Hide();
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show(error));
                return;
            }
            // Wait blocks this worker thread until every task is posted, so RerunSamples returns
            // only after submission ends.
            PostRunTasks(startupLoader, testList, doneMsg).Wait();
        }

        /// <summary>
        /// 逐个提交重做任务 (仪器, 质控品, 测试)
        /// </summary>
        private async Task PostRunTasks(StartupLoader startupLoader, List<(string, string, TestProgram)> testList, string doneMsg)
        {
            try
            {
                // Step 2: Preparing for submission
                if (startupLoader != null)
                {
                    startupLoader.UpdateStatus($"正在提交重做任务 ({testList.Count} 个测试项目)...", 20);
                    await Task.Delay(200); // Small delay for visual feedback
                }

                for (int j = 0; j < testList.Count; j++)
                {
                    // Update progress for submission - scaled from 20% to 100%
                    if (startupLoader != null)
                    {
                        // Progress runs from 20 to 100. With 4 tests, the posts report 40, 60, 80
                        // and 100 percent.
                        double progressPercent = 20 + ((j + 1) * 80.0 / testList.Count);
                        startupLoader.UpdateStatus($"正在提交重做任务 ({j + 1}/{testList.Count})", progressPercent);
                    }

                    // Each post carries the current local time formatted as yyyy-MM-dd HH:mm:ss.
                    var res1 = new RunTaskBll().APIPostRunTask(testList[j].Item1, testList[j].Item2, testList[j].Item3.test_program_code, testList[j].Item3.Lis_Code, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), dicGetHeaders);
                    // The response code and message are only logged, and a rejected post does not
                    // stop the loop.
                    logger.Info($"重做指控给任务:code-{res1.code},msg:{res1.msg}");
                    await Task.Delay(1000);
                }

                // Step 3: Finalizing
                if (startupLoader != null)
                {
                    // The 200 ms and 500 ms pauses and the hide happen only when a loader was
                    // passed.
                    startupLoader.UpdateStatus("重做任务提交完成", 100);
                    await Task.Delay(500); // Show completion briefly
                    startupLoader.Hide();
                }

                logger.Info(doneMsg);
            }
            catch (Exception ex)
            {
                // An exception stops the remaining posts, and tests already posted are not
                // withdrawn.
                startupLoader?.Hide();
                logger.Error(ex, "重做质控任务时发生错误");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("重做任务时发生错误: " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }
    }
}
