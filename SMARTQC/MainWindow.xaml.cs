/*
 * Runs the main window of a quality-control desktop client. On load it shows a startup loader and
 * checks network reachability, then pulls application data and QC configuration from an API on
 * background tasks, starts two groups of background services and finally checks an SQL Server
 * connection. A 15-minute DispatcherTimer refreshes counts of in-control, out-of-control and
 * pending test programs, and the three Show*Samples handlers pass those lists to dialogs.
 * Navigation buttons swap pages inside PageSource, and the rerun and barcode buttons are two-step
 * buttons whose label decides whether a click navigates or acts. Closing or minimizing hides the
 * window to a tray icon; the timer stops on close and restarts when the window is shown again.
 */
using Bll;
using Common;
using HandyControl.Controls;
using Model;
using NLog;
using NLog.Fluent;
using SMARTQC.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using Window = System.Windows.Window;
using System.Linq;
using MelneRo;
using RALMETECBll;
using Model.APIModel;
using Register;

namespace SMARTQC
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created and started once in InitializeQcStatusTimer and null until then, which is why
        /// OnClosing and ShowAndActivateWindow check it before use.
        /// </summary>
        private DispatcherTimer qcStatusTimer;

        /// <summary>
        /// Filled by LoadQcStatus with test programs whose Result_Status ends in I, O or P
        /// respectively, and passed as is to the matching dialog by ShowInSamples, ShowOutSamples
        /// and ShowPSamples; they hold whatever the last refresh found.
        /// </summary>
        private List<TestProgram> listInControl = new List<TestProgram>();
        private List<TestProgram> listOutControl = new List<TestProgram>();
        private List<TestProgram> listPendingControl = new List<TestProgram>();
        /// <summary>
        /// Pages are created once and reused by every navigation, so anything entered on them
        /// survives switching pages.
        /// </summary>
        private readonly RerunSamplePage rerunSamplePage = new RerunSamplePage();
        private readonly PrintBarcodePage printbacodePage = new PrintBarcodePage();
        private readonly QcOfflineSample qcofflinePage = new QcOfflineSample();
        private readonly MessagePage messagePage = new MessagePage();
        /// <summary>
        /// Shared loading overlay driven by startup, configuration update and version download; it
        /// is assigned in the constructor because it needs this window.
        /// </summary>
        private readonly StartupLoader startupLoader;
        public MainWindow()
        {
            InitializeComponent();
            startupLoader = new StartupLoader(this);
        }
        // 用于保存最大化前的窗口状态
        private bool isFullScreen = false;
        /// <summary>
        /// Snapshot taken by BtnMaxBox_Click when entering full screen; only meaningful while
        /// isFullScreen is true, and restored either by the same button or by Escape.
        /// </summary>
        private WindowState previousWindowState;
        private WindowStyle previousWindowStyle;
        private bool previousTopmost;

        /// <summary>
        /// 初始化质控状态定时器，每隔15分钟执行一次
        /// </summary>
        private void InitializeQcStatusTimer()
        {
            try
            {
                // A DispatcherTimer ticks on the UI thread, so LoadQcStatus and its
                // Dispatcher.Invoke calls run on that thread.
                qcStatusTimer = new System.Windows.Threading.DispatcherTimer();
                qcStatusTimer.Interval = TimeSpan.FromMinutes(15);
                // The first tick comes 15 minutes after Start; the immediate first load is the
                // direct LoadQcStatus call in ContinueInitialization.
                qcStatusTimer.Tick += (sender, e) => LoadQcStatus();
                qcStatusTimer.Start();
                logger.Info("质控状态定时器已启动，将每隔15分钟自动刷新质控状态");
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so startup continues without periodic refresh.
                logger.Error(ex, "初始化质控状态定时器时出错，错误信息为{Message}", ex.Message);
            }
        }

        /// <summary>
        /// 从API加载质控样本状态
        /// </summary>
        private void LoadQcStatus()
        {
            try
            {
                // The lists are emptied before refilling, so each refresh replaces the previous
                // counts rather than adding to them.
                listInControl.Clear();
                listOutControl.Clear();
                listPendingControl.Clear();
                var lstPName = AppData.Instance.QcSamples.Select(p => p.qc_sample_no).ToList();
                // The sample numbers become the DataContext of SamplesCount via SetSampleCount;
                // Dispatcher.Invoke marshals to the UI thread and runs inline when already on it.
                SamplesCount.Dispatcher.Invoke(new QcSamplesCount(SetSampleCount), SamplesCount, lstPName);

                // tests is declared once outside the loop and grows with each instrument's API
                // result; the Instrument_ID filter below keeps each pass to the current
                // instrument's programs.
                List<TestProgram> tests = new List<TestProgram>();
                if (AppData.Instance.Instruments.Count > 0)
                {
                    for (int i = 0; i < AppData.Instance.Instruments.Count; i++)
                    {
                        // instrument_code is parsed as an integer. A non-numeric code throws
                        // FormatException and aborts the refresh: the catch posts the error, the
                        // on-screen counts keep their old values, and the lists hold only what was
                        // gathered so far.
                        tests.AddRange(new TestProgramBll().APIGetListTestProgram(int.Parse(AppData.Instance.Instruments[i].instrument_code), "", AppData.Instance.DicGetHeaders));

                        if (tests.Count > 0)
                        {
                            // The status is the last character of Result_Status; for example, a
                            // value ending in O counts as out of control. Virtual tests
                            // (Is_Vir_Test true) are excluded from all three lists. An empty or
                            // null Result_Status throws here and ends the refresh through the
                            // catch.
                            listInControl.AddRange(tests.Where(x => x.Result_Status.Substring(x.Result_Status.Length - 1) == "I" && x.Instrument_ID == int.Parse(AppData.Instance.Instruments[i].instrument_code) && x.Is_Vir_Test == false).ToList());
                            listOutControl.AddRange(tests.Where(x => x.Result_Status.Substring(x.Result_Status.Length - 1) == "O" && x.Instrument_ID == int.Parse(AppData.Instance.Instruments[i].instrument_code) && x.Is_Vir_Test == false).ToList());
                            listPendingControl.AddRange(tests.Where(x => x.Result_Status.Substring(x.Result_Status.Length - 1) == "P" && x.Instrument_ID == int.Parse(AppData.Instance.Instruments[i].instrument_code) && x.Is_Vir_Test == false).ToList());
                        }
                    }
                }
                // Counts are written only after every instrument is processed, so the screen shows
                // totals across all instruments.
                this.Dispatcher.Invoke(new Action(() => { InControls.Text = listInControl.Count.ToString(); }));
                this.Dispatcher.Invoke(new Action(() => { OutControls.Text = listOutControl.Count.ToString(); }));
                this.Dispatcher.Invoke(new Action(() => { PendingControls.Text = listPendingControl.Count.ToString(); }));
            }
            catch (Exception ex)
            {
                messagePage.UpdateMsg($"加载质控样本状态时出错，错误信息为{ex.Message}");
                logger.Error(ex, "加载质控样本状态时出错，错误信息为{Message}", ex.Message);
            }
        }

        /// <summary>
        /// 继续初始化，加载剩余服务
        /// </summary>
        private async System.Threading.Tasks.Task ContinueInitialization()
        {
            try
            {
                // Progress continues from Window_Loaded's 5, 10 and 15 and rises through 20, 60,
                // 80 and 90 to 100.
                startupLoader.UpdateStatus("正在初始化系统...", 10);

                // 初始化质控状态定时器，每隔15分钟更新一次质控信息
                InitializeQcStatusTimer();

                // The timer is already started at this point, before any data loads. It therefore
                // exists even if a later step throws or the barcode-only branch returns, and in
                // that branch its ticks still refresh the counts.
                startupLoader.UpdateStatus("正在加载基础配置...", 20);

                // 在后台线程执行数据加载操作
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // 初始化应用程序数据
                    InitializeAppDataFromAPI.Instance.Initialize();
                });

                // Each Task.Run keeps the UI responsive during loading, and each await resumes on
                // the UI thread, so the title and status updates touch controls directly.
                startupLoader.UpdateStatus("正在加载质控样本...", 60);

                // 初始化质控配置
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // Startup uses the variant without progress reporting; the configuration
                    // update button calls Initialize instead, which returns success as a bool.
                    InitializeConfigurationService.Instance.InitializeWithoutProgress();
                });

                startupLoader.UpdateStatus("正在启动服务...", 80);

                // Barcode-only mode, read from app config with a default of false, skips
                // LoadQcStatus, all background services and the database check.
                if (Utils.GetConfig<bool>("OnlyPrintBarcode", false))
                {
                    startupLoader.UpdateStatus("仅条码打印模式就绪", 90);
                    await System.Threading.Tasks.Task.Delay(500);
                    startupLoader.Hide();
                    messagePage.UpdateMsg("仅打印条码模式，开始初始化条码相关信息");
                    // AutomationModel must have been filled by the earlier Initialize call; if it
                    // is null this line throws into the catch below.
                    Title1.Text = "SmartQC FOR " + AppData.Instance.AutomationModel.automation_name +
                                  "(Version:" + Utils.GetAssemblyVersion() + ") _已注册_仅条码打印";
                    return;
                }

                Title1.Text = "SmartQC FOR " + AppData.Instance.AutomationModel.automation_name +
                              "_" + AppData.Instance.AutomationType.automation_type_name +
                              " (Version:" + Utils.GetAssemblyVersion() + ") _已注册";

                // 加载质控时状态
                LoadQcStatus();
                // LoadQcStatus ran just above on the UI thread, filling the counts immediately
                // instead of waiting for the first timer tick.
                startupLoader.UpdateStatus("加载质控状态完成！", 90);

                // 启动服务
                await StartServicesAsync();

                startupLoader.UpdateStatus("启动完成！", 100);
                await System.Threading.Tasks.Task.Delay(500);

                // 隐藏Loading动画
                startupLoader.Hide();

                logger.Info("程序加载完成，所有服务已启动");
            }
            catch (Exception ex)
            {
                startupLoader.Hide();
                messagePage.UpdateMsg($"初始化失败：{ex.Message}");
                logger.Error(ex, "初始化过程中发生错误");
                // The exception is rethrown after hiding the loader, so Window_Loaded's inner
                // catch also reports and logs it.
                throw;
            }
        }

        /// <summary>
        /// 启动时检测是否连接到网络。
        /// 无网络时提示用户并返回 false；网络检测时发生异常（非预期）则返回 true，继续启动。
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CheckNetworkAsync()
        {
            // GetIsNetworkAvailable only reports whether some interface is up, which is why a
            // second check against a real address follows.
            try
            {
                // 1. 检测本地网络是否可用
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    MessageBox.Show("当前计算机未检测到网络连接，请检查网络后重新启动程序。",
                        "网络异常", MessageBoxButton.OK, MessageBoxImage.Error);
                    logger.Error("启动时网络检测失败：未检测到网络连接。");
                    return false;
                }

                // 2. 检测是否可外网连接
                string testUrl = Utils.GetConfig<string>("NetworkTestUrl", "https://www.baidu.com/");
                // The URL comes from the NetworkTestUrl app setting, falling back to a built-in
                // default.
                try
                {
                    var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(testUrl);
                    // HEAD fetches only headers. HttpWebRequest throws WebException for error
                    // status codes as well as for timeouts and name-resolution errors, so any of
                    // these lands in the inner catch and blocks startup.
                    request.Method = "HEAD";
                    request.Timeout = 5000; // 5秒超时
                    using (var response = (System.Net.HttpWebResponse)await request.GetResponseAsync())
                    {
                        logger.Info($"启动时网络检测成功，测试地址：{testUrl}，状态码：{(int)response.StatusCode}");
                        return true;
                    }
                }
                catch (Exception exNet)
                {
                    MessageBox.Show("无法连接到服务器或外网",
                        "网络异常", MessageBoxButton.OK, MessageBoxImage.Error);
                    logger.Error(exNet, "启动时网络检测失败，无法访问测试地址 {TestUrl}", testUrl);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // 检测本身出了未预期异常，不阻止启动，仅打日志
                logger.Error(ex, "启动时进行网络检测时发生异常，忽略该错误继续启动程序");
                // Only failures outside the HTTP probe reach here, such as one from
                // GetIsNetworkAvailable; they let startup proceed rather than stopping it.
                return true;
            }
        }

        /// <summary>
        /// 启动时仅检测 RMS 数据库连接。
        /// 配置读取失败时提示并跳过（不阻断启动），连接失败时提示并继续启动。
        /// </summary>
        private async System.Threading.Tasks.Task CheckRmsDatabaseConnectionAsync()
        {
            var automationType = AppData.Instance.AutomationType?.automation_type_name;
            // The check runs only for two specific automation type names; a null AutomationType
            // yields a null name and also returns here.
            if (automationType != "DxA 5000" && automationType != "POWER EXPRESS")
            {
                return;
            }

            var rmsConnStr = ConfigurationManager.ConnectionStrings["RMConnStr"]?.ConnectionString;
            if (string.IsNullOrWhiteSpace(rmsConnStr))
            {
                messagePage.UpdateMsg("启动检查：未配置 RMS 数据库连接字符串（RMConnStr），跳过连接检测。");
                logger.Warn("启动时 RMS 连接检测跳过：RMConnStr 为空。");
                return;
            }

            try
            {
                // Copies the configured string with a 3-second connect timeout, so an unreachable
                // server fails quickly.
                var quickConnStr = new System.Data.SqlClient.SqlConnectionStringBuilder(rmsConnStr)
                {
                    ConnectTimeout = 3
                }.ConnectionString;

                // Open and the SELECT 1 round trip are blocking calls, so they run on a pool
                // thread.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    using (var conn = new System.Data.SqlClient.SqlConnection(quickConnStr))
                    {
                        conn.Open();
                        using (var cmd = new System.Data.SqlClient.SqlCommand("SELECT 1", conn))
                        {
                            cmd.CommandTimeout = 3;
                            cmd.ExecuteScalar();
                        }
                    }
                });

                messagePage.UpdateMsg("启动检查：RMS 数据库连接成功。");
                logger.Info("启动时 RMS 数据库连接检测成功。");
            }
            catch (Exception ex)
            {
                // A failure is shown on the message page and logged but not thrown, so startup
                // still completes.
                messagePage.UpdateMsg($"启动检查：RMS 数据库连接失败，{ex.Message}");
                logger.Error(ex, "启动时 RMS 数据库连接检测失败。");
            }
        }

        /// <summary>
        /// 异步启动所有核心服务（并行启动）
        /// </summary>
        private async System.Threading.Tasks.Task StartServicesAsync()
        {
            // 创建服务启动任务列表
            List<System.Threading.Tasks.Task> serviceTasks = new List<System.Threading.Tasks.Task>();

            // 并行启动核心服务组
            messagePage.UpdateMsg("正在启动核心服务...");

            // 任务下载服务
            serviceTasks.Add(System.Threading.Tasks.Task.Run(() => MQDownLoadService.Instance.StartGettingRunTasks()));

            // 结果上传处理服务
            serviceTasks.Add(System.Threading.Tasks.Task.Run(() =>
                ResultProcessor.Instance.DeliveryResultFile(msg => messagePage.UpdateMsg(msg))));

            // 创建实时自动质控服务
            serviceTasks.Add(System.Threading.Tasks.Task.Run(() =>
                AutoRunQCService.Instance.AutoRunQC(msg => messagePage.UpdateMsg(msg))));

            // CNX检测轨道样本进入
            serviceTasks.Add(System.Threading.Tasks.Task.Run(() =>
                CnxTrackService.Instance.CnxTrackConn(msg => messagePage.UpdateMsg(msg))));

            // 虚拟样本服务
            serviceTasks.Add(System.Threading.Tasks.Task.Run(() =>
                VirtualRALMETECService.Instance.VirRALMETECConn(msg => messagePage.UpdateMsg(msg))));

            // 等待核心服务启动完成
            await System.Threading.Tasks.Task.WhenAll(serviceTasks);

            // 短暂延迟，确保核心服务稳定
            await System.Threading.Tasks.Task.Delay(1000);

            // 启动辅助服务
            List<System.Threading.Tasks.Task> auxiliaryTasks = new List<System.Threading.Tasks.Task>();

            // 清理过期的结果队列
            auxiliaryTasks.Add(System.Threading.Tasks.Task.Run(() => ResultProcessor.Instance.RemoveStaleResults()));

            // 自动执行质控任务
            auxiliaryTasks.Add(System.Threading.Tasks.Task.Run(() =>
                AutoRetrieveExhaustedQCTask.Instance.RetriveQC(msg => messagePage.UpdateMsg(msg))));

            // 自动监控错误日志中是否存在吸回容器或吸回样本错误
            auxiliaryTasks.Add(System.Threading.Tasks.Task.Run(() => ErrorPELogService.Instance.AutoPEErrLog()));

            // 实时监控并清理70天之前的数据
            auxiliaryTasks.Add(System.Threading.Tasks.Task.Run(() => DeleRMSScheduler.Instance.Start()));

            // 本地定时创建质控任务
            auxiliaryTasks.Add(System.Threading.Tasks.Task.Run(() => LocalQCTaskScheduler.Instance.Start()));

            // 监控实时轨道队列是否存在空的
            auxiliaryTasks.Add(System.Threading.Tasks.Task.Run(() =>
                SelectAlertSampleMonitorService.Instance.Start(msg => messagePage.UpdateMsg(msg))));

            // 启动条码打印机心跳服务
            auxiliaryTasks.Add(System.Threading.Tasks.Task.Run(() => HeartbeatService.Instance.Start()));

            // 启动远程控制服务
            auxiliaryTasks.Add(System.Threading.Tasks.Task.Run(() =>
                RemoteControlService.Instance.Start(msg => messagePage.UpdateMsg(msg))));

            // 等待辅助服务启动完成
            await System.Threading.Tasks.Task.WhenAll(auxiliaryTasks);

            // Runs only after both service groups have returned. Each group's WhenAll rethrows if
            // any start call throws, so a failing core service stops the auxiliary group and this
            // check from running, and the exception travels up to ContinueInitialization's catch.
            await CheckRmsDatabaseConnectionAsync();
        }


        /// <summary>
        /// 处理未注册状态
        /// </summary>
        private void HandleUnregisteredState()
        {
            // Shows the notice and lets the user save this computer's registration info to a
            // chosen file, then shuts the application down whether the save succeeds, fails or is
            // cancelled.
            MessageBox.Show("未注册，将不能自动执行自动质控程序，请联系相关人员激活相关功能", "提示信息");
            logger.Info("未注册，将不能自动执行自动质控程序，请联系相关人员激活相关功能");

            // FileName only suggests a name; the Filter offers .key as the extension.
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog
            {
                Title = "请选择保存文件路径及名称",
                Filter = "注册信息|*.key",
                FileName = "ComputerInfo"
            };

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    RegistrationHelper.SaveComputerInfoToFile(saveFileDialog.FileName);
                    MessageBox.Show("保存成功,请把当前注册信息文件发给相关人员，取得软件授权", "提示信息");
                    logger.Info("注册信息文件已保存到: " + saveFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("保存注册信息失败: " + ex.Message, "错误");
                    logger.Error(ex, "保存注册信息失败");
                }
            }
            else
            {
                MessageBox.Show("取消保存");
                logger.Info("用户取消了保存注册信息");
            }

            // 退出程序
            logger.Info("未注册,程序关闭");
            Application.Current.Shutdown();
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check. It returns once the
            // button is released, and the base handler runs afterwards.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
                base.OnMouseLeftButtonDown(e);
            }
        }

        #region 按钮点击事件处理
        private void ButtonFechar_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing raises Window_StateChanged, which hides the window to the tray icon.
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 窗口加载事件 - 优化版本，立即显示界面
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 立即显示界面和导航到消息页面
                startupLoader.Show();
                // The loader is shown before any await, so it is visible from the start of
                // loading.
                startupLoader.UpdateStatus("正在初始化界面...", 5);

                Title1.Text = "SmartQC - 正在启动...";
                // The short delay yields to the dispatcher so the loader and title render before
                // heavier work begins.
                await System.Threading.Tasks.Task.Delay(100); // 让UI有时间渲染

                startupLoader.UpdateStatus("界面初始化完成", 10);

                // 立即导航到消息页面显示欢迎信息
                PageSource.Navigate(messagePage);

                logger.Info($"程序开始加载........");

                // 启动时网络检测：无网络时提示并终止启动
                if (!await CheckNetworkAsync())
                {
                    // When the network check fails, the window stays open with only the message
                    // page, and no data, timer or services are loaded.
                    startupLoader.Hide();
                    return;
                }

                // 网络正常后，后台继续执行其他初始化
                try
                {
                    startupLoader.UpdateStatus("正在初始化系统...", 15);
                    // Exceptions rethrown by ContinueInitialization are caught here; the outer
                    // catch covers the earlier steps such as navigation and the network check.
                    await ContinueInitialization();
                }
                catch (Exception ex)
                {
                    startupLoader.Hide();
                    messagePage.UpdateMsg("后台初始化出错：" + ex.Message);
                    logger.Error(ex, "后台初始化过程中发生错误");
                }
            }
            catch (Exception ex)
            {
                startupLoader.Hide();
                messagePage.UpdateMsg("启动出错：" + ex.Message);
                logger.Error(ex, "在程序加载过程中发生错误");
            }
        }

        /// <summary>
        /// 系统消息按钮点击事件
        /// </summary>
        private void MessageLog_Click(object sender, RoutedEventArgs e)
        {
            PageSource.Navigate(messagePage);
            // Leaving for the message page returns both two-step buttons to their navigation
            // labels.
            ResetButtonText();
        }

        /// <summary>
        /// 重跑样本按钮点击事件
        /// </summary>
        private void RerunSample_Click(object sender, RoutedEventArgs e)
        {
            // The button label is the mode. With the navigation label, a click opens the rerun
            // page and relabels the button; any other label means the next click performs the
            // rerun.
            if (tbRerun.Text.Equals("手工重做"))
            {
                ResetButtonText();
                rerunSamplePage.automation = AppData.Instance.AutomationModel;
                PageSource.Navigate(rerunSamplePage);
                tbRerun.Text = "重做";
            }
            else
            {
                // A new loader is created for each rerun instead of reusing startupLoader, and
                // handed to the page for its progress display.
                StartupLoader page = new StartupLoader(this);
                rerunSamplePage.Rerun(page);
            }
        }

        /// <summary>
        /// 更新配置按钮点击事件
        /// </summary>
        private async void updateConfigruation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 显示Loading
                startupLoader.Show();
                // The steps mirror startup: clear the cache (10), reload app data (20 to 50), then
                // reload QC configuration (60 to 80). QC counts and running services are not
                // refreshed here.
                startupLoader.UpdateStatus("正在更新配置...", 0);

                // 清理所有缓存
                try
                {
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        FileCacheHelper.Clear();
                    });
                    logger.Info("更新配置前已清理所有缓存");
                    startupLoader.UpdateStatus("清理缓存完成", 10);
                }
                catch (Exception cacheEx)
                {
                    // A failed cache clear is only a warning; reloading continues with whatever
                    // cache remains.
                    logger.Warn(cacheEx, "清理缓存时发生错误，但不影响配置更新");
                }

                startupLoader.UpdateStatus("正在下载流水线基本信息...", 20);

                // 重新初始化应用数据
                await System.Threading.Tasks.Task.Run(() =>
                {
                    InitializeAppDataFromAPI.Instance.Initialize();
                });

                startupLoader.UpdateStatus("下载流水线基本信息完成", 50);

                startupLoader.UpdateStatus("正在加载质控信息...", 60);

                // 重新初始化质控配置
                var configResult = await System.Threading.Tasks.Task.Run(() =>
                {
                    // Unlike startup, this uses Initialize. A false result shows the failure
                    // status for one second, hides the loader and stops with an error box.
                    return InitializeConfigurationService.Instance.Initialize();
                });

                if (!configResult)
                {
                    startupLoader.UpdateStatus("配置更新失败", 100);
                    await System.Threading.Tasks.Task.Delay(1000);
                    startupLoader.Hide();
                    MessageBox.Show("配置更新失败，请检查日志或重试", "错误",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                startupLoader.UpdateStatus("加载质控信息完成", 80);

                // 更新UI
                ResetButtonText();

                startupLoader.UpdateStatus("配置更新完成", 100);
                await System.Threading.Tasks.Task.Delay(500);

                // 隐藏Loading
                startupLoader.Hide();

                logger.Info("配置更新完成");
            }
            catch (Exception ex)
            {
                // Any other exception, including one from the app data reload, ends here: the
                // status shows for one second, the loader hides, then a message box appears.
                logger.Error(ex, "更新配置时发生错误");
                startupLoader.UpdateStatus("配置更新出错", 100);
                await System.Threading.Tasks.Task.Delay(1000);
                startupLoader.Hide();
                MessageBox.Show($"更新配置时发生错误: {ex.Message}", "错误",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 打印条码按钮点击事件
        /// </summary>
        private void PrintBarcode_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same two-step pattern as the rerun button: the first click opens the
            // barcode page, and the next click prints.
            if (tbBarcodePrint.Text.Equals("条码打印"))
            {
                ResetButtonText();
                printbacodePage.automation = AppData.Instance.AutomationModel;
                PageSource.Navigate(printbacodePage);
                tbBarcodePrint.Text = "打印";
            }
            else
            {
                // Configuration is assigned on every print, so a configuration update made between
                // clicks takes effect.
                printbacodePage.configuration = AppData.Instance.Configuration;
                printbacodePage.Print();
            }
        }


        /// <summary>
        /// 线下样本按钮点击事件
        /// </summary>
        private void OfflineSample_Click(object sender, RoutedEventArgs e)
        {
            // The offline page has no action mode, so the handler only resets both labels and
            // navigates.
            ResetButtonText();
            PageSource.Navigate(qcofflinePage);
        }
        #endregion

        #region 窗口控制
        /// <summary>
        /// 最大化/还原按钮点击事件
        /// </summary>
        private void BtnMaxBox_Click(object sender, RoutedEventArgs e)
        {
            // The previous state is saved before anything changes, so restoring returns the window
            // to exactly how it was. Full screen here means maximized, borderless and topmost; the
            // three pages with SetFontSize change font size with it, and the offline page does
            // not.
            if (!isFullScreen)
            {
                // 保存当前窗口状态
                previousWindowState = WindowState;
                previousWindowStyle = WindowStyle;
                previousTopmost = Topmost;

                // 全屏显示
                WindowState = WindowState.Maximized;
                WindowStyle = WindowStyle.None;
                Topmost = true;
                isFullScreen = true;

                messagePage.SetFontSize(true);
                rerunSamplePage.SetFontSize(true);
                printbacodePage.SetFontSize(true);
            }
            else
            {
                // 恢复之前状态
                WindowState = previousWindowState;
                WindowStyle = previousWindowStyle;
                Topmost = previousTopmost;
                isFullScreen = false;
                messagePage.SetFontSize(false);
                rerunSamplePage.SetFontSize(false);
                printbacodePage.SetFontSize(false);
            }
        }

        /// <summary>
        /// 最小化按钮点击事件
        /// </summary>
        private void BtnMinBox_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 窗口键盘事件处理
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // 按ESC键退出全屏模式
            if (e.Key == System.Windows.Input.Key.Escape && isFullScreen)
            {
                // Performs the same restore as the button's second branch; Escape does nothing
                // when the window is not full screen.
                WindowState = previousWindowState;
                WindowStyle = previousWindowStyle;
                Topmost = previousTopmost;
                isFullScreen = false;
                messagePage.SetFontSize(false);
                rerunSamplePage.SetFontSize(false);
                printbacodePage.SetFontSize(false);
            }
        }

        /// <summary>
        /// 窗口大小改变事件
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Every minimize, including the one OnClosing triggers, hides the window from the
            // taskbar and leaves only the tray icon.
            if (WindowState == WindowState.Minimized)
            {
                Hide();
                EnsureNotifyIconVisible();
            }
        }

        private void EnsureNotifyIconVisible()
        {
            if (NotifyIconContextContent != null)
            {
                NotifyIconContextContent.Visibility = Visibility.Visible;
            }
        }

        private void NotifyIcon_Click(object sender, RoutedEventArgs e)
        {
            ShowAndActivateWindow();
        }

        private void ShowWindowMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ShowAndActivateWindow();
        }

        private void ShowAndActivateWindow()
        {
            // 关闭到托盘时停止的质控状态定时器，窗口再次显示时重新启动
            if (qcStatusTimer != null && !qcStatusTimer.IsEnabled)
            {
                // Restarts the timer that OnClosing stopped; after a plain minimize the timer is
                // still running, so this is skipped.
                qcStatusTimer.Start();
            }
            Show();
            // Normal is set after Show because the window was hidden while minimized; without it
            // the window would reappear minimized.
            WindowState = WindowState.Normal;
            Activate();
            // Switching Topmost on and then off brings the window in front of others without
            // leaving it topmost.
            Topmost = true;
            Topmost = false;
        }

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // 停止质控状态定时器
            if (qcStatusTimer != null && qcStatusTimer.IsEnabled)
            {
                // While the window sits in the tray after a close, counts are not refreshed until
                // ShowAndActivateWindow restarts the timer.
                qcStatusTimer.Stop();
                logger.Info("质控状态定时器已停止");
            }

            // 改为最小化到任务栏
            e.Cancel = true; // 取消关闭
            // The close is always cancelled here, and the minimize then hides the window to the
            // tray through Window_StateChanged.
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 设置质控物定义数据
        /// </summary>
        private void SetSampleCount(TextBlock textBlock, List<String> list)
        {
            // Only the DataContext is set; what the element displays depends on its bindings.
            textBlock.DataContext = list;
        }
        #endregion

        /// <summary>
        /// Delegate matching SetSampleCount, so it can be passed to Dispatcher.Invoke along with
        /// its two arguments.
        /// </summary>
        private delegate void QcSamplesCount(TextBlock textBlock, List<String> list);

        private void SetInfo_Click(object sender, RoutedEventArgs e)
        {
            var setInfo = new SetInfo();
            // With Owner set, the modal dialog stays above this window.
            setInfo.Owner = this;
            setInfo.ShowDialog();
        }

        public void ShowInSamples(System.Object obj, EventArgs args)
        {
            // Receives the in-control list filled by the last LoadQcStatus, along with the shared
            // headers, instruments and QC samples.
            var inSamplesResult = new InSamplesResult(AppData.Instance.DicGetHeaders, AppData.Instance.Instruments, AppData.Instance.QcSamples, listInControl);
            inSamplesResult.ShowDialog();
        }

        public void ShowOutSamples(System.Object obj, EventArgs args)
        {
            var outSamplesResult = new OutSamplesResult(AppData.Instance.DicGetHeaders, AppData.Instance.Instruments, AppData.Instance.QcSamples, listOutControl);
            outSamplesResult.ShowDialog();
        }

        public void ShowPSamples(System.Object obj, EventArgs args)
        {
            var pSamples = new PSamples(AppData.Instance.DicGetHeaders, AppData.Instance.Instruments, AppData.Instance.QcSamples, listPendingControl);
            pSamples.ShowDialog();
        }

        private void ResetButtonText()
        {
            // These exact strings are what RerunSample_Click and PrintBarcode_Click compare
            // against to choose navigation over action.
            tbRerun.Text = "手工重做";
            tbBarcodePrint.Text = "条码打印";
        }
        //打开日志文件夹
        private void btnOpenLogDir_Click(object sender, RoutedEventArgs e)
        {
            // Looks for a logs folder next to the executable; UseShellExecute makes the shell open
            // the folder in its file browser.
            string folderPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            if (System.IO.Directory.Exists(folderPath))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(folderPath) { UseShellExecute = true });
            }
            else
            {
                System.Windows.MessageBox.Show("日志文件目录不存在");
            }
        }
        //打开订单文件夹
        private void btnOpenOrderDir_Click(object sender, RoutedEventArgs e)
        {
            // Directory.Exists returns false for a null or empty path, so an unset path shows the
            // message box instead of starting a process.
            string folderPath = AppData.Instance.Configuration.Order_File_Path;
            if (System.IO.Directory.Exists(folderPath))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(folderPath) { UseShellExecute = true });
            }
            else
            {
                System.Windows.MessageBox.Show("日志文件目录不存在");
            }
        }
        //打开结果文件夹
        private void btnResultDir_Click(object sender, RoutedEventArgs e)
        {
            string folderPath = AppData.Instance.Configuration.Result_File_Path;
            if (System.IO.Directory.Exists(folderPath))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(folderPath) { UseShellExecute = true });
            }
            else
            {
                System.Windows.MessageBox.Show("日志文件目录不存在");
            }
        }

        //探测溯源管理系统服务器ping是否正常
        private void btnPingRMS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 从连接字符串中获取 RMS 服务器地址
                string rmsConnStr = System.Configuration.ConfigurationManager.ConnectionStrings["RMConnStr"]?.ConnectionString;
                if (string.IsNullOrEmpty(rmsConnStr))
                {
                    System.Windows.MessageBox.Show("未找到 RMS 连接字符串配置", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 提取服务器地址（Data Source= 格式）
                var match = System.Text.RegularExpressions.Regex.Match(rmsConnStr, @"Data Source=([^;]+)");
                if (!match.Success)
                {
                    System.Windows.MessageBox.Show("无法从连接字符串中提取 RMS 服务器地址", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                string rmsServer = match.Groups[1].Value;

                // 验证是否为有效的 IP 地址
                if (!System.Net.IPAddress.TryParse(rmsServer, out _))
                {
                    System.Windows.MessageBox.Show($"服务器地址不是有效的 IP 地址: {rmsServer}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 执行 ping 检测
                var ping = new System.Net.NetworkInformation.Ping();
                // Waits up to 3 seconds on the UI thread. It tests only ICMP reachability of the
                // host, not the database itself.
                var reply = ping.Send(rmsServer, 3000); // 3秒超时

                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    System.Windows.MessageBox.Show($"RMS 服务器连接成功！\n服务器地址: {rmsServer}\n响应时间: {reply.RoundtripTime}ms", 
                        "ping RMS", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    System.Windows.MessageBox.Show($"RMS 服务器连接失败！\n服务器地址: {rmsServer}\n状态: {reply.Status}", 
                        "ping RMS", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("ping RMS 时发生错误: " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                logger.Error(ex, "btnPingRMS_Click 错误");
            }
        }

        //探测CNX轨道服务器连接状态
        private void btnPingCNX_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 从连接字符串中获取 CNX 服务器地址
                string cnxConnStr = System.Configuration.ConfigurationManager.ConnectionStrings["ConnStr"]?.ConnectionString;
                // Follows the same steps as btnPingRMS_Click, but uses the ConnStr connection
                // string.
                if (string.IsNullOrEmpty(cnxConnStr))
                {
                    System.Windows.MessageBox.Show("未找到 CNX 连接字符串配置", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 提取服务器地址（Data Source= 格式）
                var match = System.Text.RegularExpressions.Regex.Match(cnxConnStr, @"Data Source=([^;]+)");
                if (!match.Success)
                {
                    System.Windows.MessageBox.Show("无法从连接字符串中提取 CNX 服务器地址", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                string cnxServer = match.Groups[1].Value;

                // 验证是否为有效的 IP 地址
                if (!System.Net.IPAddress.TryParse(cnxServer, out _))
                {
                    System.Windows.MessageBox.Show($"服务器地址不是有效的 IP 地址: {cnxServer}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 执行 ping 检测
                var ping = new System.Net.NetworkInformation.Ping();
                var reply = ping.Send(cnxServer, 3000); // 3秒超时

                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    System.Windows.MessageBox.Show($"CNX 服务器连接成功！\n服务器地址: {cnxServer}\n响应时间: {reply.RoundtripTime}ms", 
                        "ping CNX", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    System.Windows.MessageBox.Show($"CNX 服务器连接失败！\n服务器地址: {cnxServer}\n状态: {reply.Status}", 
                        "ping CNX", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("ping CNX 时发生错误: " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                logger.Error(ex, "btnPingCNX_Click 错误");
            }
        }

        //下载最新版本
        private async void btnDownloadNewVersion_Click(object sender, RoutedEventArgs e)
        {
            // Declared outside the try so the finally block can dispose it even when the download
            // fails.
            System.Net.WebClient client = null;
            try
            {
                // 显示Loading动画
                startupLoader.Show();
                startupLoader.UpdateStatus("正在准备下载新版本...", 0);

                // The download URL comes from the NewVersionUrl app setting, with a built-in
                // default.
                string link = Utils.GetConfig<string>("NewVersionUrl", "https://downloads.example/s.zip");

                // 下载文件到SMARTQC父目录
                string currentDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
                // Trailing separators are trimmed first so GetDirectoryName returns the parent of
                // the application folder rather than the folder itself.
                string parentDir = System.IO.Path.GetDirectoryName(currentDir);
                startupLoader.UpdateStatus("正在检查版本号...", 5);
                // 读取当前parentDir下，包含的所有文件夹名称和文件名称（不含扩展名）
                int maxVersion = 0;
                // Numeric names among the parent's files (without extension) and folders decide
                // the next version. With siblings 3, 7 and 7.zip the maximum is 7, so the download
                // goes to 8.zip and unpacks into folder 8; with no numeric names the new version
                // is 1.
                if (System.IO.Directory.Exists(parentDir))
                {
                    List<string> lstFileName = new List<string>();
                    if (System.IO.Directory.GetFiles(parentDir).Length > 0)
                    {
                        lstFileName.AddRange(System.IO.Directory.GetFiles(parentDir).Select(f => System.IO.Path.GetFileNameWithoutExtension(f)).ToList());
                    }
                    if (System.IO.Directory.GetDirectories(parentDir).Length > 0)
                    {
                        lstFileName.AddRange(System.IO.Directory.GetDirectories(parentDir).Select(d => System.IO.Path.GetFileName(d)).ToList());
                    }
                    // 获取最大版本号
                    foreach (var fileName in lstFileName)
                    {
                        if (int.TryParse(fileName, out int version) && version > maxVersion)
                        {
                            maxVersion = version;
                        }
                    }
                }
                int newVersion = maxVersion + 1;
                string filePath = System.IO.Path.Combine(parentDir, $"{newVersion}.zip");
                string targetDir = parentDir + "\\" + newVersion;

                startupLoader.UpdateStatus("开始下载新版本...", 10);

                client = new System.Net.WebClient();

                // 设置进度更新事件
                client.DownloadProgressChanged += (s, args) =>
                {
                    // 更新Loading百分比（10% - 70%）
                    var progress = 10 + (args.ProgressPercentage * 60.0 / 100.0);
                    // Progress maps the download percentage into 10 to 70, so 50% gives 10 + 30 =
                    // 40. An unknown or zero total is shown as 1 byte, which prints as 0.00 MB.
                    var totalBytes = args.TotalBytesToReceive > 0 ? args.TotalBytesToReceive : 1;
                    var status = $"正在下载: {args.BytesReceived / 1024.0 / 1024.0:F2} MB / {totalBytes / 1024.0 / 1024.0:F2} MB ({args.ProgressPercentage}%)";

                    // The event may arrive off the UI thread, so the loader is updated through the
                    // dispatcher.
                    this.Dispatcher.Invoke(() =>
                    {
                        startupLoader.UpdateStatus(status, progress);
                    });
                };

                logger.Info($"开始下载文件: {link} 到 {filePath}");

                // 异步下载（保持UI响应）
                await client.DownloadFileTaskAsync(new Uri(link), filePath);

                logger.Info($"文件下载成功: {filePath}");

                startupLoader.UpdateStatus("文件下载完成，正在解压...", 70);

                // 解压文件到新版本目录
                await System.Threading.Tasks.Task.Run(() => { System.IO.Compression.ZipFile.ExtractToDirectory(filePath, targetDir); });

                startupLoader.UpdateStatus("解压完成，正在清理...", 85);

                // 删除压缩包
                System.IO.File.Delete(filePath);

                startupLoader.UpdateStatus("正在备份配置文件...", 90);

                // 将当前配置文件拷贝到新版本目录
                string configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
                // The running application's config file overwrites any config file in the archive,
                // carrying current settings into the new version's folder.
                System.IO.File.Copy(configFile, System.IO.Path.Combine(targetDir, System.IO.Path.GetFileName(configFile)), true);

                startupLoader.UpdateStatus("下载完成！正在打开文件夹...", 95);

                // 打开新版本目录
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(targetDir) { UseShellExecute = true });

                // The new version is not launched; the user starts it from the opened folder while
                // this instance keeps running.
                startupLoader.UpdateStatus("新版本已准备就绪，请手动启动新版本程序", 100);
                await System.Threading.Tasks.Task.Delay(2000);
                startupLoader.Hide();

                logger.Info("新版本下载和准备完成");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "下载文件时发生错误");
                // Any failure, whether in download, unpacking, deletion or config copy, shows its
                // message in the loader for two seconds before the loader hides.
                startupLoader.UpdateStatus("下载失败: " + ex.Message, 100);
                await System.Threading.Tasks.Task.Delay(2000);
                startupLoader.Hide();
            }
            finally
            {
                client?.Dispose();
            }
        }

        private async void btnUploadLog_Click(object sender, RoutedEventArgs e)
        {
            // Hands this window to UploadLogService; all upload work happens in that service.
            await UploadLogService.Instance.UploadLogsAsync(this);
        }
    }
}
