/*
 * Backs a settings window that shows the program's stored settings and database connection
 * strings, lets the user edit and save them, and shows the loaded automation configuration without
 * writing it back. On load it fills the controls from the key/value settings store and the
 * connectionStrings section, and splits each connection string into its fields. Only after that
 * does it attach the handlers that rebuild full strings from those fields, and then it snapshots
 * every tracked control value. There are two save paths, one for ordinary settings and one for
 * connection strings. Each writes only entries that differ from what is stored, then folds only
 * its own part into the snapshot. Closing compares the controls with that snapshot and, when they
 * differ, offers save, discard or cancel.
 */
using Bll.LocalSQLite;
using Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using System.Data.SqlClient;
using TextBox = System.Windows.Controls.TextBox;
using System.Configuration;
using System.Text.RegularExpressions;

namespace SMARTQC
{
    /// <summary>
    /// SetInfo.xaml 的交互逻辑
    /// </summary>
    public partial class SetInfo : Window
    {
        /// <summary>
        /// Set by CloseAfterSave only when no part is left with pending edits; once true,
        /// Window_Closing returns at its first line and lets the window close without comparing or
        /// prompting.
        /// </summary>
        private bool _isClosingAfterSave;  // 保存后直接关闭时，跳过关闭拦截
        /// <summary>
        /// Baseline of control values keyed by control name, in the same shape GetCurrentFormState
        /// builds; it starts empty and is filled at the end of Window_Loaded, so until then
        /// HasUnsavedChanges sees differing counts and reports changes. Saves update it one part at
        /// a time through CaptureSavedFormState.
        /// </summary>
        private Dictionary<string, string> _initialFormState = new Dictionary<string, string>();

        public SetInfo()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Lets the window be dragged by pressing the left button on any area whose press reaches
        /// the window itself.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so any other press returns before
            // reaching it.
            if (e.LeftButton != MouseButtonState.Pressed) return;
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
        /// <summary>
        /// The order matters: text boxes are filled and connection strings are split into fields
        /// while no TextChanged handler is attached, so loading never rebuilds and overwrites the
        /// stored full strings; the baseline is taken last so it holds exactly the loaded values
        /// and a freshly opened window reports no changes.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadConfigInfo();
            LoadConnectionStrings();
            // From here on, an edit to any field box rebuilds its full connection string, while
            // the loaded full strings remain exactly as stored until such an edit.
            BindConnectionStringEvents();
            LoadConfiguration();
            CaptureInitialFormState();  // 记录加载时所有表单的初始值
        }

        private void labClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Goes through Window_Closing, so pending edits still trigger the save prompt.
            this.Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Uses the defaults: shows the result message and, when something was written, closes
            // the window through CloseAfterSave.
            SaveConfigInfo();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_isClosingAfterSave) return;
            if (!HasUnsavedChanges()) return;                        // 无变更直接关闭
            // Yes saves both parts, No lets the window close and drops the edits, Cancel keeps the
            // window open with its edits.
            var result = MessageBox.Show("检测到配置有变更，是否保存后再关闭？", "提示信息", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Cancel) { e.Cancel = true; return; }
            if (result == MessageBoxResult.No) return;

            // Yes：分别尝试保存两部分配置，只有两部分都成功时才允许关闭
            bool configSaved = SaveConfigInfo(false, false);
            // Both saves run silently with closeWindow false, because Close may not be called
            // while the window is already closing; the close under way simply continues unless
            // cancelled below. SaveConfigInfo returns true on every path, so only an exception in
            // SaveConnectionStrings can stop the close here.
            bool connStringsSaved = SaveConnectionStrings(false, false);
            // Keeping the window open preserves the edits so the user can correct the failed part;
            // SaveConnectionStrings has already shown its error message.
            if (!configSaved || !connStringsSaved) { e.Cancel = true; return; }
            CaptureInitialFormState();                               // 更新基准状态
        }
        /// <summary>
        /// 加载设置信息
        /// </summary>
        private void LoadConfigInfo()
        {
            // Each control gets its stored value by key; when GetConfig returns null the ??
            // fallback is used, and the typed overload takes its second argument as the default.
            // SaveConfigInfo uses the same fallbacks, so an untouched control with an absent key
            // is not rewritten, except for the three boxes noted below.
            txtUserCode.Text = Common.Utils.GetConfig("customerCode") ?? "";
            txtAutomationCode.Text = Common.Utils.GetConfig("AutomationCode") ?? "";
            txtAutomationKey.Text = Common.Utils.GetConfig("tokenkey") ?? "";
            txtAUListCode.Text = Common.Utils.GetConfig("AU_List_Code") ?? "";
            // When the key is absent the box shows this sample mapping, but SaveConfigInfo
            // compares against an empty string for the same key, so the next save stores the shown
            // text and lists it as saved even if the user never touched it.
            txtDxA5000Mapping.Text = Common.Utils.GetConfig("DxA5000InstrumentTestMapping") ?? "DXI800_1,DxI1,DXI_2|AU58001,AU58001,AU_1";


            checkOnlyPrintBarcode.IsChecked = Common.Utils.GetConfig<bool>("OnlyPrintBarcode", false);
            checkShareQcTube.IsChecked = Common.Utils.GetConfig<bool>("ShareQcTube", false);
            checkRemapDeleteOutB.IsChecked = Common.Utils.GetConfig<bool>("RemapDeleteOutB", false);
            checkIsMatchFix.IsChecked = Common.Utils.GetConfig<bool>("IsMatchFix", false);
            checkSendTrackMessageToLis.IsChecked = Common.Utils.GetConfig<bool>("SendTrackMessageToLis", false);
            checkPEErrLog.IsChecked = Common.Utils.GetConfig<bool>("PEErrLog", false);
            checkEnableDeleteAlertSampleMonitor.IsChecked = Common.Utils.GetConfig<bool>("EnableDeleteAlertSampleMonitor", false);
            // The only flag here whose default is true when the key is absent; SaveConfigInfo uses
            // the same true default, so an untouched box compares equal.
            checkFridgeUpdateCompleteStatus.IsChecked = Common.Utils.GetConfig<bool>("FridgeUpdateCompleteStatus", true);

            txtBakResultPath.Text = Common.Utils.GetConfig("bakResultPath") ?? "";
            checkBakResult.IsChecked = Common.Utils.GetConfig<bool>("isEnableBakResult", false);

            // SaveConfigInfo compares against the same fallback of 1, so an unset key with the
            // loaded text is not written.
            string strResultClearMonth = Common.Utils.GetConfig("clearDbAndResultFileMonth") ?? "1";
            comboxClearMonth.Text = strResultClearMonth;

            txtClearDataTime.Text = Common.Utils.GetConfig("clearDataTime") ?? "";
            txtRuntasktime.Text = Common.Utils.GetConfig("runtasktime") ?? "";
            txtDeleteRmsSchedule.Text = Common.Utils.GetConfig("DeleteRmsSchedule") ?? "";

            txtRmsV.Text = Common.Utils.GetConfig("RmsV") ?? "";
            checkDeleteRmsShareTubeDate.IsChecked = Common.Utils.GetConfig<bool>("DeleteRmsShareTubeDate", false);

            txtErrorlogStartInfoFileName.Text = Common.Utils.GetConfig("errorlogStartInfoFileName") ?? "";
            txtErrorlogStartInfoArguments.Text = Common.Utils.GetConfig("errorlogStartInfoArguments") ?? "";
            txtErrorlogFileName.Text = Common.Utils.GetConfig("errorlogFileName") ?? "";
            checkisSendOneOutb.IsChecked = Common.Utils.GetConfig<bool>("isSendOneOutb", false);
            checkAutoSendBarcodeReadErrorToOutLet.IsChecked = Common.Utils.GetConfig<bool>("AutoSendBarcodeReadErrorToOutLet", false);
            // Default query text used only when the key is absent; as with the mapping above, the
            // save side compares with an empty string, so the next save writes this text. The
            // query below behaves the same way.
            txtSqlSampleLocator.Text = Common.Utils.GetConfig("sqlSampleLocator") ?? "SELECT ID, SampleID, CurrentInstrument, CurrentUnit, DestinationInstrument, DestinationUnit,[When],DATEDIFF(MINUTE,[When],getdate())  as Pending  FROM SampleLocator where CurrentInstrument = 7 and CurrentUnit in (4,5,6) and DestinationInstrument = 15 and Pending = 1 and DATEDIFF(MINUTE,[When],getdate()) > 40 and [When] > CONVERT(varchar(10),getdate(),120)";
            txtSqlProgrammation.Text = Common.Utils.GetConfig("sqlProgrammation") ?? "SELECT ProgID,Tubid,AnalyseurID,ProgDateTime,HQAnswer,lastdatetime,progtype,progstatus,sampleid,aliquotid,SourceModuleId FROM beckman.Programmation where DATEDIFF(Minute,progdatetime,getdate()) < 400000 and AnalyseurID in (34,35,28)";
        }

        /// <summary>
        /// 加载数据库连接配置到界面
        /// </summary>
        private void LoadConnectionStrings()
        {
            // Reads the three named entries from the running configuration; a missing entry leaves
            // its boxes as they are. An exception while reading stops the entries that follow and
            // is shown once, while parse errors inside ParseSqlServerConnectionString are caught
            // there.
            try
            {
                // 加载本地SQLite连接
                var localSqliteConnStr = ConfigurationManager.ConnectionStrings["localsqliteconnstr"];
                if (localSqliteConnStr != null)
                {
                    txtLocalSqliteConnStr.Text = localSqliteConnStr.ConnectionString ?? "";
                    // Fills the split Data Source box; handlers are not attached yet, so this does
                    // not rebuild the full string.
                    ParseSqliteConnectionString(localSqliteConnStr.ConnectionString);
                }

                // 加载RMS SQL Server连接
                var rmConnStr = ConfigurationManager.ConnectionStrings["RMConnStr"];
                if (rmConnStr != null)
                {
                    txtRMConnStr.Text = rmConnStr.ConnectionString ?? "";
                    // The prefix RM routes the parsed values to the RM field boxes; the ConnStr
                    // entry below passes a different prefix and so fills the ConnStr boxes.
                    ParseSqlServerConnectionString(rmConnStr.ConnectionString, "RM");
                }

                // 加载Cabernet SQL Server连接
                var connStr = ConfigurationManager.ConnectionStrings["ConnStr"];
                if (connStr != null)
                {
                    txtConnStr.Text = connStr.ConnectionString ?? "";
                    ParseSqlServerConnectionString(connStr.ConnectionString, "ConnStr");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("加载数据库连接配置失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 解析SQLite连接字符串
        /// </summary>
        private void ParseSqliteConnectionString(string connString)
        {
            // Takes the value after the first Data Source key, matched in any letter case with
            // optional spaces around the equals sign, up to the next semicolon or the end. For
            // Data Source=C:\data\app.db;Pooling=true the box gets C:\data\app.db. A null or empty
            // string leaves the box unchanged.
            if (string.IsNullOrEmpty(connString)) return;

            var dataSourceMatch = Regex.Match(connString, @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            if (dataSourceMatch.Success)
            {
                // Trim drops the spaces the pattern keeps before a semicolon, so Data Source =
                // app.db ; gives app.db.
                txtLocalSqliteDataSource.Text = dataSourceMatch.Groups[1].Value.Trim();
            }
            else
            {
                // With no Data Source key the whole string is taken as the path, so a bare app.db
                // shows app.db.
                txtLocalSqliteDataSource.Text = connString;
            }
        }

        /// <summary>
        /// 解析SQL Server连接字符串
        /// </summary>
        private void ParseSqlServerConnectionString(string connString, string prefix)
        {
            // Extracts four keys with the same pattern, each into its own box. A key that is not
            // found leaves its box unchanged, and only these exact spellings match, so aliases
            // such as Server or UID are not read. For Data Source=srv1;Initial Catalog=db1;User
            // Id=u1;Password=p1 the boxes get srv1, db1, u1 and p1.
            if (string.IsNullOrEmpty(connString)) return;

            try
            {
                var dataSourceMatch = Regex.Match(connString, @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
                if (dataSourceMatch.Success)
                {
                    var value = dataSourceMatch.Groups[1].Value.Trim();
                    // Exactly RM selects the RM boxes; every other prefix value writes to the
                    // ConnStr boxes.
                    if (prefix == "RM") txtRMDataSource.Text = value;
                    else txtConnStrDataSource.Text = value;
                }

                var initialCatalogMatch = Regex.Match(connString, @"Initial Catalog\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
                if (initialCatalogMatch.Success)
                {
                    var value = initialCatalogMatch.Groups[1].Value.Trim();
                    if (prefix == "RM") txtRMInitialCatalog.Text = value;
                    else txtConnStrInitialCatalog.Text = value;
                }

                var userIdMatch = Regex.Match(connString, @"User Id\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
                if (userIdMatch.Success)
                {
                    var value = userIdMatch.Groups[1].Value.Trim();
                    if (prefix == "RM") txtRMUserId.Text = value;
                    else txtConnStrUserId.Text = value;
                }

                var passwordMatch = Regex.Match(connString, @"Password\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
                if (passwordMatch.Success)
                {
                    var value = passwordMatch.Groups[1].Value.Trim();
                    if (prefix == "RM") txtRMPassword.Text = value;
                    else txtConnStrPassword.Text = value;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("解析连接字符串失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 绑定连接字符串相关事件
        /// </summary>
        private void BindConnectionStringEvents()
        {
            // RMS连接字符串构建
            txtRMDataSource.TextChanged += (s, e) => UpdateRMConnectionString();
            // Each of the four field boxes of an SQL Server connection rebuilds its full string on
            // every change, so typing one character into any of them replaces the whole full text
            // box content. Text typed directly into the full RM or ConnStr box is not parsed back
            // into the fields and is overwritten by the next field edit; only the SQLite pair
            // below is linked both ways.
            txtRMInitialCatalog.TextChanged += (s, e) => UpdateRMConnectionString();
            txtRMUserId.TextChanged += (s, e) => UpdateRMConnectionString();
            txtRMPassword.TextChanged += (s, e) => UpdateRMConnectionString();

            // Cabernet连接字符串构建
            txtConnStrDataSource.TextChanged += (s, e) => UpdateConnStrConnectionString();
            txtConnStrInitialCatalog.TextChanged += (s, e) => UpdateConnStrConnectionString();
            txtConnStrUserId.TextChanged += (s, e) => UpdateConnStrConnectionString();
            txtConnStrPassword.TextChanged += (s, e) => UpdateConnStrConnectionString();

            // 本地SQLite连接字符串构建
            txtLocalSqliteDataSource.TextChanged += (s, e) => UpdateLocalSqliteConnectionString();

            // 当完整连接字符串变化时，更新数据源字段
            txtLocalSqliteConnStr.TextChanged += (s, e) => UpdateLocalSqliteDataSourceFromConnStr();
        }

        /// <summary>
        /// 根据字段更新RMS连接字符串
        /// </summary>
        private void UpdateRMConnectionString()
        {
            // Builds the full string only when Data Source, Initial Catalog and User Id are all
            // non-empty after trimming; the password may be empty. For srv1, db1, u1 and an empty
            // password the result is Data Source=srv1;Initial Catalog=db1;User Id=u1;Password=.
            // Values are inserted as typed, without quoting.
            var dataSource = txtRMDataSource.Text.Trim();
            var initialCatalog = txtRMInitialCatalog.Text.Trim();
            var userId = txtRMUserId.Text.Trim();
            var password = txtRMPassword.Text.Trim();

            if (!string.IsNullOrEmpty(dataSource) && !string.IsNullOrEmpty(initialCatalog) &&
                !string.IsNullOrEmpty(userId))
            {
                txtRMConnStr.Text = $"Data Source={dataSource};Initial Catalog={initialCatalog};User Id={userId};Password={password}";
            }
            else
            {
                // Clearing any required field empties the full box; SaveConnectionStrings skips
                // empty strings, so the stored entry is kept as it was.
                txtRMConnStr.Text = "";
            }
        }

        /// <summary>
        /// 根据字段更新Cabernet连接字符串
        /// </summary>
        private void UpdateConnStrConnectionString()
        {
            // Same rule as UpdateRMConnectionString, for the ConnStr boxes. GetCurrentFormState
            // tracks only the full string, so an edit to a field counts as a change only through
            // the rebuilt text.
            var dataSource = txtConnStrDataSource.Text.Trim();
            var initialCatalog = txtConnStrInitialCatalog.Text.Trim();
            var userId = txtConnStrUserId.Text.Trim();
            var password = txtConnStrPassword.Text.Trim();

            if (!string.IsNullOrEmpty(dataSource) && !string.IsNullOrEmpty(initialCatalog) &&
                !string.IsNullOrEmpty(userId))
            {
                txtConnStr.Text = $"Data Source={dataSource};Initial Catalog={initialCatalog};User Id={userId};Password={password}";
            }
            else
            {
                txtConnStr.Text = "";
            }
        }

        /// <summary>
        /// 根据数据源更新本地SQLite连接字符串
        /// </summary>
        private void UpdateLocalSqliteConnectionString()
        {
            // Rebuilds the full SQLite string in a fixed form from the Data Source box, so any
            // other keys in the full box are replaced by Pooling=true and FailIfMissing=false. A
            // data source of app.db gives Data Source=app.db;Pooling=true;FailIfMissing=false;. An
            // empty data source clears the full box, which SaveConnectionStrings then skips.
            var dataSource = txtLocalSqliteDataSource.Text.Trim();
            if (!string.IsNullOrEmpty(dataSource))
            {
                txtLocalSqliteConnStr.Text = $"Data Source={dataSource};Pooling=true;FailIfMissing=false;";
            }
            else
            {
                txtLocalSqliteConnStr.Text = "";
            }
        }

        /// <summary>
        /// 从连接字符串更新本地SQLite数据源字段
        /// </summary>
        private void UpdateLocalSqliteDataSourceFromConnStr()
        {
            // Runs when the full SQLite box changes and copies its Data Source value into the
            // field box. Whenever that copy changes the field, UpdateLocalSqliteConnectionString
            // fires and rewrites the full box into the fixed form. A string without a Data Source
            // key leaves the field as it is.
            var connStr = txtLocalSqliteConnStr.Text.Trim();
            if (!string.IsNullOrEmpty(connStr))
            {
                var match = Regex.Match(connStr, @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    txtLocalSqliteDataSource.Text = match.Groups[1].Value.Trim();
                }
            }
        }

        /// <summary>初始化时调用，记录所有控件的初始值</summary>
        private void CaptureInitialFormState()
            => _initialFormState = GetCurrentFormState();

        /// <summary>
        /// Names of the connection string entries in the form state; CaptureSavedFormState uses
        /// them to tell the connection string part from the settings part.
        /// </summary>
        private static readonly string[] ConnectionStringKeys = { "txtLocalSqliteConnStr", "txtRMConnStr", "txtConnStr" };

        /// <summary>保存一部分后，只把这部分控件的当前值计入基准状态</summary>
        private void CaptureSavedFormState(bool connectionStrings)
        {
            // With connectionStrings true only the three keys above are copied from the current
            // controls into the baseline; with false every other key is. A part that was not saved
            // keeps its old baseline values, so its pending edits still count as unsaved when the
            // window closes.
            foreach (var kv in GetCurrentFormState())
                if (ConnectionStringKeys.Contains(kv.Key) == connectionStrings)
                    _initialFormState[kv.Key] = kv.Value;
        }

        /// <summary>判断当前表单是否有未保存的更改</summary>
        private bool HasUnsavedChanges()
        {
            // Takes a fresh snapshot through GetCurrentFormState and compares it with the baseline
            // key by key, as exact strings. Check boxes are stored as True or False, with an unset
            // state read as False, and text is trimmed, so editing only leading or trailing spaces
            // does not count as a change.
            var current = GetCurrentFormState();
            // Counts differ only while the baseline is still empty, because every snapshot comes
            // from the same method with the same fixed set of keys.
            if (_initialFormState.Count != current.Count) return true;
            foreach (var kv in current)
                if (!_initialFormState.TryGetValue(kv.Key, out var old) || old != kv.Value)
                    return true;
            return false;
        }

        /// <summary>返回所有需要检测变更的控件当前值（键名为控件名，值为序列化后的字符串）</summary>
        private Dictionary<string, string> GetCurrentFormState() => new Dictionary<string, string>
        {
            ["txtUserCode"]                             = txtUserCode.Text.Trim(),
            ["txtAutomationCode"]                       = txtAutomationCode.Text.Trim(),
            ["txtAutomationKey"]                        = txtAutomationKey.Text.Trim(),
            ["txtAUListCode"]                           = txtAUListCode.Text.Trim(),
            ["txtDxA5000Mapping"]                       = txtDxA5000Mapping.Text.Trim(),
            ["checkOnlyPrintBarcode"]                   = checkOnlyPrintBarcode.IsChecked.GetValueOrDefault().ToString(),
            ["checkShareQcTube"]                        = checkShareQcTube.IsChecked.GetValueOrDefault().ToString(),
            ["checkRemapDeleteOutB"]                    = checkRemapDeleteOutB.IsChecked.GetValueOrDefault().ToString(),
            ["checkIsMatchFix"]                         = checkIsMatchFix.IsChecked.GetValueOrDefault().ToString(),
            ["checkSendTrackMessageToLis"]              = checkSendTrackMessageToLis.IsChecked.GetValueOrDefault().ToString(),
            ["checkPEErrLog"]                           = checkPEErrLog.IsChecked.GetValueOrDefault().ToString(),
            ["checkEnableDeleteAlertSampleMonitor"]     = checkEnableDeleteAlertSampleMonitor.IsChecked.GetValueOrDefault().ToString(),
            ["checkFridgeUpdateCompleteStatus"]         = checkFridgeUpdateCompleteStatus.IsChecked.GetValueOrDefault().ToString(),
            ["txtBakResultPath"]                        = txtBakResultPath.Text.Trim(),
            ["checkBakResult"]                          = checkBakResult.IsChecked.GetValueOrDefault().ToString(),
            ["comboxClearMonth"]                        = (comboxClearMonth.Text ?? "").Trim(),
            ["txtClearDataTime"]                        = txtClearDataTime.Text.Trim(),
            ["txtRuntasktime"]                          = txtRuntasktime.Text.Trim(),
            ["txtDeleteRmsSchedule"]                    = txtDeleteRmsSchedule.Text.Trim(),
            ["txtRmsV"]                                 = txtRmsV.Text.Trim(),
            ["checkDeleteRmsShareTubeDate"]             = checkDeleteRmsShareTubeDate.IsChecked.GetValueOrDefault().ToString(),
            ["txtErrorlogStartInfoFileName"]            = txtErrorlogStartInfoFileName.Text.Trim(),
            ["txtErrorlogStartInfoArguments"]           = txtErrorlogStartInfoArguments.Text.Trim(),
            ["txtErrorlogFileName"]                     = txtErrorlogFileName.Text.Trim(),
            ["checkisSendOneOutb"]                      = checkisSendOneOutb.IsChecked.GetValueOrDefault().ToString(),
            ["checkAutoSendBarcodeReadErrorToOutLet"]   = checkAutoSendBarcodeReadErrorToOutLet.IsChecked.GetValueOrDefault().ToString(),
            ["txtSqlSampleLocator"]                     = txtSqlSampleLocator.Text.Trim(),
            ["txtSqlProgrammation"]                     = txtSqlProgrammation.Text.Trim(),
            ["txtLocalSqliteConnStr"]                   = txtLocalSqliteConnStr.Text.Trim(),
            ["txtRMConnStr"]                            = txtRMConnStr.Text.Trim(),
            ["txtConnStr"]                              = txtConnStr.Text.Trim(),
        };

        /// <summary>保存后直接关闭窗口，另一部分仍有未保存的变更时照常拦截提示</summary>
        private void CloseAfterSave()
        {
            // Marks the close as clean only when neither part has pending edits; if the other part
            // still differs, the flag stays false and Window_Closing shows its prompt, where
            // Cancel keeps the window open.
            _isClosingAfterSave = !HasUnsavedChanges();
            this.Close();
        }

        /// <summary>
        /// 保存配置信息
        /// <param name="closeWindow">true=保存后关闭窗口，false=留在窗口内（如从关闭拦截弹窗调用时）</param>
        /// <param name="showResultMessage">true=显示保存成功/无变更提示，false=静默</param>
        /// </summary>
        private bool SaveConfigInfo(bool closeWindow = true, bool showResultMessage = true)
        {
            // For each setting, reads the stored value and compares it with the control: trimmed
            // text, or the check box with an unset state read as false. SetConfig is called only
            // when they differ, and a readable label is added to savedItems. The comparison is
            // against the store, not the baseline snapshot, and the method returns true on every
            // path.
            List<string> savedItems = new List<string>();

            // 保存用户唯一码
            var oldCustomerCode = Common.Utils.GetConfig("customerCode") ?? "";
            var newCustomerCode = txtUserCode.Text.Trim();
            if (newCustomerCode != oldCustomerCode)
            {
                Common.Utils.SetConfig("customerCode", newCustomerCode);
                savedItems.Add("用户唯一码");
            }

            // 保存流水线唯一码
            var oldAutomationCode = Common.Utils.GetConfig("AutomationCode") ?? "";
            var newAutomationCode = txtAutomationCode.Text.Trim();
            if (newAutomationCode != oldAutomationCode)
            {
                Common.Utils.SetConfig("AutomationCode", newAutomationCode);
                savedItems.Add("流水线唯一码");
            }

            // 保存流水线密钥
            var oldTokenKey = Common.Utils.GetConfig("tokenkey") ?? "";
            var newTokenKey = txtAutomationKey.Text.Trim();
            if (newTokenKey != oldTokenKey)
            {
                Common.Utils.SetConfig("tokenkey", newTokenKey);
                savedItems.Add("流水线密钥");
            }

            // 保存AU仪器代码列表
            var oldAuListCode = Common.Utils.GetConfig("AU_List_Code") ?? "";
            var newAuListCode = txtAUListCode.Text.Trim();
            if (newAuListCode != oldAuListCode)
            {
                Common.Utils.SetConfig("AU_List_Code", newAuListCode);
                savedItems.Add("AU仪器代码列表");
            }

            // 保存DxA5000仪器和项目类型映射
            var oldDxA5000Mapping = Common.Utils.GetConfig("DxA5000InstrumentTestMapping") ?? "";
            var newDxA5000Mapping = txtDxA5000Mapping.Text.Trim();
            if (newDxA5000Mapping != oldDxA5000Mapping)
            {
                Common.Utils.SetConfig("DxA5000InstrumentTestMapping", newDxA5000Mapping);
                savedItems.Add("DxA5000仪器与虚拟项目映射");
            }

            // 保存只打印条码
            var oldOnlyPrintBarcode = Common.Utils.GetConfig<bool>("OnlyPrintBarcode", false);
            // The typed read uses the same default as LoadConfigInfo, so an absent key with an
            // untouched box compares equal and is not written; each flag below follows the same
            // pattern with its own default.
            var newOnlyPrintBarcode = checkOnlyPrintBarcode.IsChecked.GetValueOrDefault();
            if (newOnlyPrintBarcode != oldOnlyPrintBarcode)
            {
                Common.Utils.SetConfig("OnlyPrintBarcode", (newOnlyPrintBarcode ? "true" : "false"));
                savedItems.Add(newOnlyPrintBarcode ? "启用只打印条码" : "关闭只打印条码");
            }

            // 保存共享质控管
            var oldShareQcTube = Common.Utils.GetConfig<bool>("ShareQcTube", false);
            var newShareQcTube = checkShareQcTube.IsChecked.GetValueOrDefault();
            if (newShareQcTube != oldShareQcTube)
            {
                Common.Utils.SetConfig("ShareQcTube", (newShareQcTube ? "true" : "false"));
                savedItems.Add(newShareQcTube ? "启用共享质控管" : "关闭共享质控管");
            }

            var oldRemapDeleteOutB = Common.Utils.GetConfig<bool>("RemapDeleteOutB", false);
            var newRemapDeleteOutB = checkRemapDeleteOutB.IsChecked.GetValueOrDefault();
            if (newRemapDeleteOutB != oldRemapDeleteOutB)
            {
                Common.Utils.SetConfig("RemapDeleteOutB", (newRemapDeleteOutB ? "True" : "False"));
                savedItems.Add(newRemapDeleteOutB ? "启用重新映射删除OutB" : "关闭重新映射删除OutB");
            }

            var oldIsMatchFix = Common.Utils.GetConfig<bool>("IsMatchFix", false);
            var newIsMatchFix = checkIsMatchFix.IsChecked.GetValueOrDefault();
            if (newIsMatchFix != oldIsMatchFix)
            {
                Common.Utils.SetConfig("IsMatchFix", (newIsMatchFix ? "True" : "False"));
                savedItems.Add(newIsMatchFix ? "启用匹配修复" : "关闭匹配修复");
            }

            var oldSendTrackMessageToLis = Common.Utils.GetConfig<bool>("SendTrackMessageToLis", false);
            var newSendTrackMessageToLis = checkSendTrackMessageToLis.IsChecked.GetValueOrDefault();
            if (newSendTrackMessageToLis != oldSendTrackMessageToLis)
            {
                Common.Utils.SetConfig("SendTrackMessageToLis", (newSendTrackMessageToLis ? "True" : "False"));
                savedItems.Add(newSendTrackMessageToLis ? "启用发送跟踪消息到LIS" : "关闭发送跟踪消息到LIS");
            }

            var oldPEErrLog = Common.Utils.GetConfig<bool>("PEErrLog", false);
            var newPEErrLog = checkPEErrLog.IsChecked.GetValueOrDefault();
            if (newPEErrLog != oldPEErrLog)
            {
                Common.Utils.SetConfig("PEErrLog", (newPEErrLog ? "True" : "False"));
                savedItems.Add(newPEErrLog ? "启用PE错误日志" : "关闭PE错误日志");
            }

            var oldEnableDeleteAlertSampleMonitor = Common.Utils.GetConfig<bool>("EnableDeleteAlertSampleMonitor", false);
            var newEnableDeleteAlertSampleMonitor = checkEnableDeleteAlertSampleMonitor.IsChecked.GetValueOrDefault();
            if (newEnableDeleteAlertSampleMonitor != oldEnableDeleteAlertSampleMonitor)
            {
                Common.Utils.SetConfig("EnableDeleteAlertSampleMonitor", (newEnableDeleteAlertSampleMonitor ? "true" : "false"));
                savedItems.Add(newEnableDeleteAlertSampleMonitor ? "启用删除告警样本监控" : "关闭删除告警样本监控");
            }

            var oldFridgeUpdateCompleteStatus = Common.Utils.GetConfig<bool>("FridgeUpdateCompleteStatus", true);
            var newFridgeUpdateCompleteStatus = checkFridgeUpdateCompleteStatus.IsChecked.GetValueOrDefault();
            if (newFridgeUpdateCompleteStatus != oldFridgeUpdateCompleteStatus)
            {
                Common.Utils.SetConfig("FridgeUpdateCompleteStatus", (newFridgeUpdateCompleteStatus ? "true" : "false"));
                savedItems.Add(newFridgeUpdateCompleteStatus ? "启用进冰箱删除编程与更新完成状态" : "关闭进冰箱删除编程与更新完成状态");
            }

            var oldBakResultPath = Common.Utils.GetConfig("bakResultPath") ?? "";
            var newtxtBakResultPath = txtBakResultPath.Text.Trim();
            if (newtxtBakResultPath != oldBakResultPath) { Common.Utils.SetConfig("bakResultPath", newtxtBakResultPath); savedItems.Add("结果备份地址"); }
            var oldBakResultEnabled = Common.Utils.GetConfig<bool>("isEnableBakResult", false);
            var newBakResultChecked = checkBakResult.IsChecked.GetValueOrDefault();
            if (newBakResultChecked != oldBakResultEnabled)
            {
                Common.Utils.SetConfig("isEnableBakResult", (newBakResultChecked ? "true" : "false"));
                savedItems.Add(newBakResultChecked ? "开启Result备份" : "关闭Result备份");
            }

            //结果文件自动保存时间
            var oldResultClearMonth = Common.Utils.GetConfig("clearDbAndResultFileMonth") ?? "1";
            // The box text is compared and stored without trimming; the fallback of 1 on both
            // sides keeps an unset key with the loaded value from being written.
            var newResultClearMonth = comboxClearMonth.Text ?? "1";
            if (newResultClearMonth != oldResultClearMonth)
            {
                Common.Utils.SetConfig("clearDbAndResultFileMonth", newResultClearMonth);
                // The label carries the chosen value, so choosing 3 lists 备份文件保留3个月.
                savedItems.Add("备份文件保留" + newResultClearMonth + "个月");
            }

            // 清空数据时间
            var oldClearDataTime = Common.Utils.GetConfig("clearDataTime") ?? "";
            var newClearDataTime = txtClearDataTime.Text.Trim();
            if (newClearDataTime != oldClearDataTime)
            {
                Common.Utils.SetConfig("clearDataTime", newClearDataTime);
                savedItems.Add("清空数据时间");
            }

            // 运行任务时间
            var oldRuntasktime = Common.Utils.GetConfig("runtasktime") ?? "";
            var newRuntasktime = txtRuntasktime.Text.Trim();
            if (newRuntasktime != oldRuntasktime)
            {
                Common.Utils.SetConfig("runtasktime", newRuntasktime);
                savedItems.Add("运行任务时间");
            }

            // 删除RMS计划
            var oldDeleteRmsSchedule = Common.Utils.GetConfig("DeleteRmsSchedule") ?? "";
            var newDeleteRmsSchedule = txtDeleteRmsSchedule.Text.Trim();
            if (newDeleteRmsSchedule != oldDeleteRmsSchedule)
            {
                Common.Utils.SetConfig("DeleteRmsSchedule", newDeleteRmsSchedule);
                savedItems.Add("删除RMS计划");
            }

            // RMS版本
            var oldRmsV = Common.Utils.GetConfig("RmsV") ?? "";
            var newRmsV = txtRmsV.Text.Trim();
            if (newRmsV != oldRmsV)
            {
                Common.Utils.SetConfig("RmsV", newRmsV);
                savedItems.Add("RMS版本");
            }

            // 删除RMS共享管日期
            var oldDeleteRmsShareTubeDate = Common.Utils.GetConfig<bool>("DeleteRmsShareTubeDate", false);
            var newDeleteRmsShareTubeDate = checkDeleteRmsShareTubeDate.IsChecked.GetValueOrDefault();
            if (newDeleteRmsShareTubeDate != oldDeleteRmsShareTubeDate)
            {
                Common.Utils.SetConfig("DeleteRmsShareTubeDate", (newDeleteRmsShareTubeDate ? "True" : "False"));
                savedItems.Add(newDeleteRmsShareTubeDate ? "启用删除RMS共享管日期" : "关闭删除RMS共享管日期");
            }

            // 错误日志启动文件名
            var oldErrorlogStartInfoFileName = Common.Utils.GetConfig("errorlogStartInfoFileName") ?? "";
            var newErrorlogStartInfoFileName = txtErrorlogStartInfoFileName.Text.Trim();
            if (newErrorlogStartInfoFileName != oldErrorlogStartInfoFileName)
            {
                Common.Utils.SetConfig("errorlogStartInfoFileName", newErrorlogStartInfoFileName);
                savedItems.Add("错误日志启动文件名");
            }

            // 错误日志启动参数
            var oldErrorlogStartInfoArguments = Common.Utils.GetConfig("errorlogStartInfoArguments") ?? "";
            var newErrorlogStartInfoArguments = txtErrorlogStartInfoArguments.Text.Trim();
            if (newErrorlogStartInfoArguments != oldErrorlogStartInfoArguments)
            {
                Common.Utils.SetConfig("errorlogStartInfoArguments", newErrorlogStartInfoArguments);
                savedItems.Add("错误日志启动参数");
            }

            // 错误日志文件名
            var oldErrorlogFileName = Common.Utils.GetConfig("errorlogFileName") ?? "";
            var newErrorlogFileName = txtErrorlogFileName.Text.Trim();
            if (newErrorlogFileName != oldErrorlogFileName)
            {
                Common.Utils.SetConfig("errorlogFileName", newErrorlogFileName);
                savedItems.Add("错误日志文件名");
            }

            var oldIsSendOneOutb = Common.Utils.GetConfig<bool>("isSendOneOutb", false);
            var newIsSendOneOutb = checkisSendOneOutb.IsChecked.GetValueOrDefault();
            if (newIsSendOneOutb != oldIsSendOneOutb)
            {
                Common.Utils.SetConfig("isSendOneOutb", (newIsSendOneOutb ? "true" : "false"));
                savedItems.Add((newIsSendOneOutb?"启用":"关闭") + "只获取一次质控");
            }

            var oldAutoSendBarcodeReadErrorToOutLet = Common.Utils.GetConfig<bool>("AutoSendBarcodeReadErrorToOutLet", false);
            var newAutoSendBarcodeReadErrorToOutLet = checkAutoSendBarcodeReadErrorToOutLet.IsChecked.GetValueOrDefault();
            if (newAutoSendBarcodeReadErrorToOutLet != oldAutoSendBarcodeReadErrorToOutLet)
            {
                Common.Utils.SetConfig("AutoSendBarcodeReadErrorToOutLet", (newAutoSendBarcodeReadErrorToOutLet ? "True" : "False"));
                savedItems.Add(newAutoSendBarcodeReadErrorToOutLet ? "启用条码读取错误自动发送到出口" : "关闭条码读取错误自动发送到出口");
            }

            // SampleLocator查询SQL
            var oldSqlSampleLocator = Common.Utils.GetConfig("sqlSampleLocator") ?? "";
            var newSqlSampleLocator = txtSqlSampleLocator.Text.Trim();
            if (newSqlSampleLocator != oldSqlSampleLocator)
            {
                Common.Utils.SetConfig("sqlSampleLocator", newSqlSampleLocator);
                savedItems.Add("SampleLocator查询SQL");
            }

            // Programmation查询SQL
            var oldSqlProgrammation = Common.Utils.GetConfig("sqlProgrammation") ?? "";
            var newSqlProgrammation = txtSqlProgrammation.Text.Trim();
            if (newSqlProgrammation != oldSqlProgrammation)
            {
                Common.Utils.SetConfig("sqlProgrammation", newSqlProgrammation);
                savedItems.Add("Programmation查询SQL");
            }

            // Only when at least one entry was written does this part update its baseline and,
            // with closeWindow, close; a save that finds nothing to write leaves the window open
            // and the baseline unchanged.
            if (savedItems.Count > 0)
            {
                CaptureSavedFormState(false);  // 保存成功后更新基准状态（仅本部分）
                if (showResultMessage)
                    MessageBox.Show("已成功保存以下配置项：\n" + string.Join("\n", savedItems), "提示信息", MessageBoxButton.OK, MessageBoxImage.Information);
                // CloseAfterSave still prompts when the connection string part has pending edits.
                if (closeWindow) CloseAfterSave();
            }
            else
            {
                if (showResultMessage)
                    MessageBox.Show("没有需要保存的配置变更", "提示信息", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return true;
        }

       



        /// <summary>
        /// 清空本地所有结果数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClearLocalDB_Click(object sender, RoutedEventArgs e)
        {
            // Runs both clear calls unconditionally, the second even when the first reports
            // failure, and shows one message with a line for each outcome.
            List<string> strMsg = new List<string>();
            var task = new LocalRunTask();
            bool rumTaskIsSuccess = task.ClearRuntask();
            var result = new LocalResult();
            var resultIsSuccess = result.ClearResult();
            strMsg.Add(rumTaskIsSuccess ? "清空本地质控任务数据成功！" : "清空本地质控任务数据失败！");
            strMsg.Add(resultIsSuccess ? "清空本地结果数据成功！" : "清空本地结果数据失败！");
            MessageBox.Show(string.Join("\r\n", strMsg));
        }

        /// <summary>
        /// 保存数据库连接配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveConnStr_Click(object sender, RoutedEventArgs e)
        {
            // Uses the defaults: shows the result message and closes through CloseAfterSave after
            // a write.
            SaveConnectionStrings();
        }

        /// <summary>
        /// 保存连接字符串
        /// <param name="closeWindow">true=保存后关闭窗口，false=留在窗口内（如从关闭拦截弹窗调用时）</param>
        /// <param name="showResultMessage">true=显示保存成功/无变更提示，false=静默</param>
        /// </summary>
        private bool SaveConnectionStrings(bool closeWindow = true, bool showResultMessage = true)
        {
            // Compares each non-empty full string with its entry in the running configuration.
            // When the entry differs or is missing, it is replaced in the exe configuration opened
            // for writing. An empty box is skipped, so this never removes a stored entry. Any
            // exception shows an error and returns false, which cancels a close requested from
            // Window_Closing.
            try
            {
                List<string> savedItems = new List<string>();

                // 打开应用程序配置文件
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // 保存本地SQLite连接
                var localSqliteConnStr = txtLocalSqliteConnStr.Text.Trim();
                if (!string.IsNullOrEmpty(localSqliteConnStr))
                {
                    var oldConnStr = ConfigurationManager.ConnectionStrings["localsqliteconnstr"];
                    // The current value comes from ConfigurationManager, which the RefreshSection
                    // call below keeps in step with the file after each save.
                    if (oldConnStr == null || oldConnStr.ConnectionString != localSqliteConnStr)
                    {
                        if (configFile.ConnectionStrings.ConnectionStrings["localsqliteconnstr"] != null)
                        {
                            // Removing first makes the add a replacement rather than a second
                            // entry under the same name.
                            configFile.ConnectionStrings.ConnectionStrings.Remove("localsqliteconnstr");
                        }
                        configFile.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings("localsqliteconnstr", localSqliteConnStr));
                        savedItems.Add("本地SQLite数据库连接");
                    }
                }

                // 保存RMS SQL Server连接
                var rmConnStr = txtRMConnStr.Text.Trim();
                if (!string.IsNullOrEmpty(rmConnStr))
                {
                    var oldConnStr = ConfigurationManager.ConnectionStrings["RMConnStr"];
                    if (oldConnStr == null || oldConnStr.ConnectionString != rmConnStr)
                    {
                        if (configFile.ConnectionStrings.ConnectionStrings["RMConnStr"] != null)
                        {
                            configFile.ConnectionStrings.ConnectionStrings.Remove("RMConnStr");
                        }
                        configFile.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings("RMConnStr", rmConnStr));
                        savedItems.Add("RMS数据库连接");
                    }
                }

                // 保存Cabernet SQL Server连接
                var connStr = txtConnStr.Text.Trim();
                if (!string.IsNullOrEmpty(connStr))
                {
                    var oldConnStr = ConfigurationManager.ConnectionStrings["ConnStr"];
                    if (oldConnStr == null || oldConnStr.ConnectionString != connStr)
                    {
                        if (configFile.ConnectionStrings.ConnectionStrings["ConnStr"] != null)
                        {
                            configFile.ConnectionStrings.ConnectionStrings.Remove("ConnStr");
                        }
                        configFile.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings("ConnStr", connStr));
                        savedItems.Add("Cabernet数据库连接");
                    }
                }

                // 保存配置
                if (savedItems.Count > 0)
                {
                    // Writes only the modified sections back to the exe config file;
                    // RefreshSection then makes the next ConfigurationManager.ConnectionStrings
                    // read come from the file rather than the cached section.
                    configFile.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("connectionStrings");
                    CaptureSavedFormState(true);  // 保存成功后更新基准状态（仅连接字符串部分）
                    if (showResultMessage)
                        MessageBox.Show("已成功保存以下数据库连接配置：\n" + string.Join("\n", savedItems) + "\n\n注意：修改数据库连接后需要重启应用程序才能生效！", "提示信息", MessageBoxButton.OK, MessageBoxImage.Information);
                    // As with SaveConfigInfo, the close still prompts if the settings part has
                    // pending edits.
                    if (closeWindow) CloseAfterSave();
                }
                else
                {
                    if (showResultMessage)
                        MessageBox.Show("没有需要保存的数据库连接配置变更", "提示信息", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存数据库连接配置失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private void btnTestRmsConnection_Click(object sender, RoutedEventArgs e)
        {
            // Tests the full RM string as it stands in the box, whether or not it has been saved.
            var connString = txtRMConnStr.Text.Trim();
            if (string.IsNullOrWhiteSpace(connString))
            {
                MessageBox.Show("请先填写 RMS 连接信息。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                // The builder parses the string and throws on an unknown keyword or malformed
                // text, which lands in the catch below; only the timeout is changed on the copy
                // used to connect, so the box text is left alone.
                var csb = new SqlConnectionStringBuilder(connString);
                // Three seconds for the login and three for the query bound how long the window
                // waits, since the whole check runs inside the click handler on the UI thread.
                csb.ConnectTimeout = 3;
                using (var conn = new SqlConnection(csb.ConnectionString))
                {
                    conn.Open();
                    using (var cmd = new SqlCommand("SELECT 1", conn))
                    {
                        cmd.CommandTimeout = 3;
                        // Running SELECT 1 confirms that a query executes over the opened
                        // connection, not only that the login succeeded.
                        cmd.ExecuteScalar();
                    }
                }

                MessageBox.Show("RMS 数据库连接成功。", "测试结果", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("RMS 数据库连接失败：" + ex.Message, "测试结果", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnTestCabernetConnection_Click(object sender, RoutedEventArgs e)
        {
            // Same check as btnTestRmsConnection_Click, with the same three-second limits, for the
            // ConnStr box.
            var connString = txtConnStr.Text.Trim();
            if (string.IsNullOrWhiteSpace(connString))
            {
                MessageBox.Show("请先填写 Cabernet 连接信息。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                var csb = new SqlConnectionStringBuilder(connString);
                csb.ConnectTimeout = 3;
                using (var conn = new SqlConnection(csb.ConnectionString))
                {
                    conn.Open();
                    using (var cmd = new SqlCommand("SELECT 1", conn))
                    {
                        cmd.CommandTimeout = 3;
                        cmd.ExecuteScalar();
                    }
                }

                MessageBox.Show("Cabernet 数据库连接成功。", "测试结果", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cabernet 数据库连接失败：" + ex.Message, "测试结果", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 加载Configuration配置信息
        /// </summary>
        private void LoadConfiguration()
        {
            // Shows the configuration held by AppData.Instance as text; nothing in this window
            // writes these values back. Numbers are shown with ToString, flags as 是 or 否, and null
            // strings as (空).
            try
            {
                // 从AppData获取配置信息
                var config = AppData.Instance.Configuration;

                // With no configuration only the first box gets a notice; the other boxes stay as
                // they were.
                if (config == null)
                {
                    txtConfigAutomationID.Text = "未加载配置信息";
                    return;
                }

                // 显示配置信息
                txtConfigAutomationID.Text = config.Automation_ID.ToString();
                txtConfigAutomationCode.Text = config.Automation_Code.ToString();
                txtConfigEnable.Text = config.Enable ? "是" : "否";
                txtConfigVirtualInstrumentID.Text = config.Virtual_Instrument_ID.ToString();
                txtConfigVirtualTestName.Text = config.Virtual_Test_Name ?? "(空)";
                txtConfigCnxVirInstrumentPort.Text = config.Cnx_Vir_Instrument_Port.ToString();
                txtConfigOrderFilePath.Text = config.Order_File_Path ?? "(空)";
                txtConfigOrderFilePrefix.Text = config.Order_File_Prefix ?? "(空)";
                txtConfigOrderFileExtendName.Text = config.Order_File_ExtendName ?? "(空)";
                txtConfigOrderPriority.Text = config.Order_Priority ?? "(空)";
                txtConfigOrderActionCode.Text = config.Order_ActionCode ?? "(空)";
                txtConfigResultFilePath.Text = config.Result_File_Path ?? "(空)";
                txtConfigResultFileExtendName.Text = config.Result_File_ExtendName ?? "(空)";
                txtConfigOkfileExtendName.Text = config.Okfile_ExtendName ?? "(空)";
                txtConfigUpCloud.Text = config.Up_Cloud ? "是" : "否";
                // Shows fixed text instead of a configuration value.
                txtConfigResultCompleteDateTime.Text = "已废弃";
                txtConfigResultAutoCopyToLis.Text = config.Result_AutoCopy_ToLis ? "是" : "否";
                txtConfigLisResultFilePath.Text = config.LisResult_File_Path ?? "(空)";
                txtConfigConnectCnx.Text = config.Connect_Cnx ? "是" : "否";
                txtConfigCnxPort.Text = config.Cnx_Port.ToString();
                txtConfigQueryInstrumentStatus.Text = config.Query_Instrument_Status ?? "(空)";
                txtConfigQcInstrumentList.Text = config.Qc_Instrument_List ?? "(空)";
                txtConfigDonemessageAndSample.Text = config.Donemessage_And_Sample ?? "(空)";
                txtConfigSendDonemessageBytrackmessage.Text = config.Send_Donemessage_Bytrackmessage ? "是" : "否";
                txtConfigAutoRetrive.Text = config.Auto_Retrive ? "是" : "否";
                txtConfigAutoRetriveCode.Text = config.Auto_Retrive_Code ?? "(空)";
                txtConfigSendCancelOrder.Text = config.Send_Cancel_Order ? "是" : "否";
                txtConfigOffLineTest.Text = config.Off_Line_Test ? "是" : "否";
                txtConfigOffLineTestStr.Text = config.Off_Line_Test_Str ?? "(空)";
                txtConfigQueryOfflineTestcode.Text = config.Query_Offline_Testcode ?? "(空)";
                txtConfigCircleSample.Text = config.Circle_Sample ? "是" : "否";
                txtConfigCircleTrackmessage.Text = config.Circle_Trackmessage ?? "(空)";
                txtConfigMaxCircle.Text = config.Max_Circle.ToString();
                txtConfigFontSize.Text = config.Font_Size.ToString();
                txtConfigBarcodeX.Text = config.Barcode_X.ToString();
                txtConfigBarcodeY.Text = config.Barcode_Y.ToString();
                txtConfigInforX.Text = config.Infor_X.ToString();
                txtConfigInforY.Text = config.Infor_Y.ToString();
            }
            catch (Exception ex)
            {
                // An exception part way through leaves the boxes filled so far and shows the
                // error.
                MessageBox.Show("加载Configuration配置失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
