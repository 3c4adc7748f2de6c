/*
 * Handles DxA 5000 track messages for QC samples. ProcessTrackMessages accepts lines only when the
 * configured automation type is DxA 5000, and HandleTrackLine keeps M frames whose third field is
 * 103. HandleMsg103 parses the frame and keeps only QC samples. It maps the track trigger to a
 * virtual LIS code and an instrument through the DxA5000InstrumentTestMapping setting, adjusts
 * virtual tests and shared-tube statuses, and finally publishes a normalized copy of the frame to
 * MQ. The static key sets, guarded by their locks, are shared by every instance and keep repeated
 * debug lines to one per distinct key for the process lifetime.
 */
using NLog;
using Common;
using Model.APIModel;
using Bll;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Model;
using RMSModel;
using AstmBeckman5000;

namespace SMARTQC.Services
{
    public class ResultProcessorDxA5000
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the keys of mismatch messages already written. Because it is static, each distinct
        /// kind, trigger and mapping text is logged once per process, however many processors
        /// exist.
        /// </summary>
        private static readonly object MappingMismatchLogLock = new object();
        private static readonly HashSet<string> MappingMismatchLogKeys = new HashSet<string>();
        private static readonly object Msg103StartLogLock = new object();
        private static readonly HashSet<string> Msg103StartLogKeys = new HashSet<string>();
        private Action<string> _updateMessageCallback;

        /// <summary>
        /// Writes the start-of-processing debug line once per distinct raw frame. The key is the
        /// whole frame rejoined with '|', so an exact repeat is silent while a frame with any
        /// changed field logs again. Only the check-and-add is locked; the logging itself happens
        /// outside the lock.
        /// </summary>
        private void LogMsg103StartDebugOnce(string[] parts)
        {
            string rawMessage = parts == null ? "-" : string.Join("|", parts);
            lock (Msg103StartLogLock)
            {
                if (Msg103StartLogKeys.Contains(rawMessage))
                {
                    return;
                }

                Msg103StartLogKeys.Add(rawMessage);
            }

            logger.Debug($"开始处理，字段数量:{parts?.Length ?? 0}，原始报文:{rawMessage}");
        }

        private void LogMappingMismatchDebugOnce(string kind, string trackInstrumentName, string mappingText)
        {
            // The U+001F separator keeps the three parts apart, so trigger "ab" with mapping "c"
            // cannot collide with trigger "a" with mapping "bc". Kinds other than LIS and INS are
            // recorded but write nothing.
            var key = kind + "\u001F" + trackInstrumentName + "\u001F" + mappingText;
            lock (MappingMismatchLogLock)
            {
                if (MappingMismatchLogKeys.Contains(key))
                {
                    return;
                }

                MappingMismatchLogKeys.Add(key);
            }

            if (string.Equals(kind, "LIS", StringComparison.Ordinal))
            {
                logger.Debug("未能通过轨道信息" + trackInstrumentName + "，映射配置文件" + mappingText + "，获取到LISCode名称错误，请检查配置项是否正确。");
            }
            else if (string.Equals(kind, "INS", StringComparison.Ordinal))
            {
                logger.Debug("通过轨道信息" + trackInstrumentName + "，映射配置文件" + mappingText + "，获取到的仪器号错误，请检查配置项是否正确");
            }
        }

        /// <summary>
        /// Passes the message to the stored callback, logging but not rethrowing any exception it
        /// throws, and always writes the message to the Info log.
        /// </summary>
        private void UpdateMessage(string message)
        {
            if (_updateMessageCallback != null)
            {
                try
                {
                    _updateMessageCallback(message);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "调用消息更新回调时发生错误: " + message);
                }
            }
            logger.Info(message);
        }
        /// <summary>
        /// 处理M|103样本追踪消息
        /// </summary>
        /// <param name="resultLines">分行后的结果数据</param>
        /// <param name="callback">消息更新回调函数</param>
        public void ProcessTrackMessages(string[] resultLines, Action<string> callback)
        {
            // The callback is replaced on every call, so UpdateMessage reports to whichever caller
            // passed the most recent one.
            _updateMessageCallback = callback;
            // The type name is trimmed and compared ignoring case, so " dxa 5000 " matches. A
            // missing AutomationType gives an empty name, and the whole batch is then ignored.
            var automationType = AppData.Instance.AutomationType?.automation_type_name?.Trim() ?? string.Empty;
            if (!automationType.Equals("DxA 5000", StringComparison.OrdinalIgnoreCase))
                return;

            if (resultLines == null || resultLines.Length == 0)
                return;

            foreach (var line in resultLines)
            {
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                // Lines are trimmed before handling, so leading whitespace does not hide the M|
                // prefix.
                HandleTrackLine(line.Trim());
            }
        }

        /// <summary>
        /// Needs the M| prefix in any case and at least three fields, with the record number in the
        /// third. For example, M|1|103|... splits into M, 1, 103, ..., gives record 103 and goes to
        /// HandleMsg103; other numbers and non-numeric values are dropped.
        /// </summary>
        private void HandleTrackLine(string line)
        {
            // M 帧：M|<SRT>|<A#>|<B#>|...
            if (!line.StartsWith("M|", StringComparison.OrdinalIgnoreCase))
                return;

            var parts = line.Split('|');
            if (parts.Length < 3)
                return;

            if (!int.TryParse(parts[2], out var recordNo))
                return; // 非数字帧号则跳过

            if (recordNo == 103)
            {
                HandleMsg103(parts);
            }
        }
        /// <summary>
        /// The order matters: the QC filter runs first, then the virtual-test changes, then the MQ
        /// write. The virtual-test changes and the storage deletion still happen when MQ is skipped
        /// later because of a closed connection or an invalid automation code.
        /// </summary>
        private void HandleMsg103(string[] parts) {
            LogMsg103StartDebugOnce(parts);

            var m103 = M103TrackMessageModel.Parse(parts);
            var sampleId = m103.SampleInformation.SpecimenId;
            if (string.IsNullOrWhiteSpace(sampleId))
            {
                logger.Info("跳过处理：样本号为空，原始报文:" + (parts == null ? "-" : string.Join("|", parts)));
                return;
            }
            if (!QcUtility.IsQCSample(sampleId))
            {
                logger.Info($"跳过处理：非质控样本，样本:{sampleId}");
                return;
            }


            // 检查映射配置
            var mappingText = Common.Utils.GetConfig("DxA5000InstrumentTestMapping");
            // An empty mapping is only logged. Both lookups then return empty, so the analyser
            // branch below deletes no virtual test.
            if (string.IsNullOrWhiteSpace(mappingText))
            {
                logger.Debug("DxA5000仪器与虚拟项目映射配置文件为空，请在配置文件中配置");
            }
            var lisCode = GetTestNameFromMapping(m103.SampleTrackingTrigger, mappingText);

            // DrawerId must equal DxI or AU5800 exactly, case included.
            if (m103.DrawerId == "DxI" || m103.DrawerId == "AU5800")
            {
                // 在进样口上取样本，对应ADD样本
                if (m103.SampleTrackingTrigger != "" && !string.IsNullOrWhiteSpace(lisCode))
                {
                    logger.Debug($"【{m103.DrawerId}】删除虚拟项目 样本：{sampleId}，{lisCode}");
                    // 删除虚拟项目
                    new RMSBll.TestProgBll().DeleteVirTest(sampleId, lisCode);
                    var instrumentNo = GetInstrumentNoFromMapping(m103.SampleTrackingTrigger, mappingText);
                    // Counts QcSamples entries with this sample number. More than one, together
                    // with ShareQcTube being on and a mapped instrument number, selects the
                    // shared-tube branch.
                    var hasMultipleSamples = AppData.Instance.QcSamples.Where(x => x.qc_sample_no == sampleId).ToList().Count > 1; //计算样本列表总数是否大于1
                    if (Common.Utils.GetConfig<bool>("ShareQcTube", false) && instrumentNo != "" && hasMultipleSamples)
                    //是共享管功能且instrumentNo不为空且，样本总数量大于1
                    {
                        logger.Debug($"【{instrumentNo}】更改状态开始，标本号：{sampleId} =======================");
                        new RMSBll.TestProgBll().ChangeTestProgSatusTo3(sampleId);
                        var instrument = AppData.Instance.Instruments.FirstOrDefault(x => x.instrument_no == instrumentNo);
                        if (instrument != null)
                        {
                            var insCode = instrument.instrument_code;
                            // For the mapped instrument, collects the qc_sample_code of each
                            // QcSamples entry with this sample number on that instrument. It then
                            // takes the Lis_Code of each ListTestProgram row with the instrument's
                            // numeric id and one of those codes, and those LIS codes are set to
                            // status 1.
                            var sampleIds = AppData.Instance.QcSamples.Where(a => a.qc_sample_no == sampleId && a.instrument_code == insCode.ToString()).Select(a => a.qc_sample_code).ToList(); //根据标本号查询标本唯一号
                                                                                                                                                                                                 //根据标本唯一号List查询LISCODE，并转数组
                            var lisCodes = AppData.Instance.ListTestProgram.Where(x => x.Instrument_ID == int.Parse(insCode) && sampleIds.Contains(x.Sample_ID.ToString())).Select(x => x.Lis_Code).ToArray();
                            logger.Debug($"当前仪器【{instrumentNo}】下的 更新质控{sampleId}，项目LISCode：【{string.Join(",", lisCodes)}】，状态为【1】");
                            new RMSBll.TestProgBll().UpdateAchargerSatus(sampleId, 1, lisCodes); //更新配套项目状态为1
                        }
                        else
                        {
                            logger.Info($"【{instrumentNo}】共享管分支未匹配仪器，样本:{sampleId}");
                        }
                        logger.Debug($"【{instrumentNo}】更改状态结束，标本号：{sampleId} =======================");
                    }
                }
            }
            //如果是冰箱取样本，需要去除样本下虚拟项目
            if (m103.RackIdentifier.Contains("Storage.SRBU"))
            {
                // This check is independent of the drawer branch, so any frame whose rack
                // identifier contains Storage.SRBU, including a DxI or AU5800 one, also gets the
                // whole-sample call.
                logger.Debug($"冰箱 Storage.SRBU【{m103.DrawerId}】删除虚拟项目 样本：{sampleId}下的全部虚拟项目都删除。");
                new RMSBll.TestProgBll().DeleteVirTestExceptCNM3000(sampleId);
            }

            // MQ needs an open connection and a numeric automation code; if either is missing,
            // processing ends with an Info log.
            if (AppData.Instance.MQConn == null || !AppData.Instance.MQConn.IsOpen)
            {
                logger.Info($"写MQ跳过：MQ连接不可用，样本:{sampleId}");
                return;
            }
            if (!int.TryParse(AppData.Instance.AutomationModel?.automation_code, out var automationId))
            {
                logger.Info($"写MQ跳过：automation_code 无效，样本:{sampleId}");
                return;
            }
            try
            {
                // Sends a normalized copy and leaves the received parts untouched. A failed insert
                // is logged and not rethrown, so the remaining lines of the batch are still
                // handled.
                var insertParts = NormalizeForApiInsert(parts);
                new LocationBll().APIInsertInto(AppData.Instance.MQConn, 103, insertParts, automationId);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "写入MQ失败，样本:{sampleId}", sampleId);
            }
        }
        /// <summary>
        /// Returns a copy with at least 16 fields. Fields 5, 6 and 9 to 13 become canonical
        /// integers or "0", field 15 becomes a single-digit rack status, and fields 0 to 4, 7, 8,
        /// 14 and any beyond 15 pass through as received.
        /// </summary>
        private string[] NormalizeForApiInsert(string[] parts)
        {
            var normalized = parts.ToArray();
            EnsureLength(ref normalized, 16);

            normalized[5] = NormalizeIntText(normalized[5]);
            normalized[6] = NormalizeIntText(normalized[6]);
            normalized[9] = NormalizeIntText(normalized[9]);
            normalized[10] = NormalizeIntText(normalized[10]);
            normalized[11] = NormalizeIntText(normalized[11]);
            normalized[12] = NormalizeIntText(normalized[12]);
            normalized[13] = NormalizeIntText(normalized[13]);
            normalized[15] = NormalizeRackStatus(normalized[15]);
            return normalized;
        }

        /// <summary>
        /// Pads with "0" up to minLength and hands the longer copy back through ref; for example,
        /// 12 fields get four "0" fields at indexes 12 to 15. Arrays that are already long enough
        /// are left as they are.
        /// </summary>
        private void EnsureLength(ref string[] parts, int minLength)
        {
            if (parts.Length >= minLength)
            {
                return;
            }

            var list = parts.ToList();
            while (list.Count < minLength)
            {
                list.Add("0");
            }
            parts = list.ToArray();
        }

        /// <summary>
        /// Trims the text, parses it with int.TryParse (which accepts a sign) and writes it back
        /// canonically: "007" gives "7" and "+5" gives "5". Null, blank, non-numeric or
        /// out-of-range text gives "0".
        /// </summary>
        private string NormalizeIntText(string value)
        {
            if (int.TryParse(value?.Trim(), out var n))
            {
                return n.ToString();
            }
            return "0";
        }

        /// <summary>
        /// Keeps only the first character of the trimmed text, and only when it is a digit: "2A"
        /// gives "2", while "A2", null and blank give "0".
        /// </summary>
        private string NormalizeRackStatus(string value)
        {
            var trimmed = value?.Trim();
            if (string.IsNullOrWhiteSpace(trimmed))
            {
                return "0";
            }

            var first = trimmed[0];
            return char.IsDigit(first) ? first.ToString() : "0";
        }

        private string ToDisplayText(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "-";
            }
            return value.Trim();
        }
        /// <summary>
        /// The mapping text is a '|' separated list of entries. Each entry is split on an ASCII or
        /// full-width comma into instrument name, track name and LIS code; extra fields are ignored
        /// and entries with fewer than three are skipped. The first entry whose track name matches
        /// the trimmed trigger, ignoring case, supplies the code. With
        /// DxI-1,DXI_A,VT01|AU-1,AU_A,VT02 and trigger dxi_a the result is VT01. No match logs one
        /// LIS mismatch and returns empty.
        /// </summary>
        private string GetTestNameFromMapping(string trackInstrumentName, string mappingText)
        {
            if (string.IsNullOrWhiteSpace(mappingText))
            {
                return string.Empty;
            }
            if (string.IsNullOrWhiteSpace(trackInstrumentName))
            {
                return string.Empty;
            }
            var key = trackInstrumentName.Trim();
            foreach (var mapping in mappingText.Split('|'))
            {
                if (string.IsNullOrWhiteSpace(mapping))
                {
                    continue;
                }

                var fields = mapping.Split(new[] { ',', '，' }, StringSplitOptions.None);
                if (fields.Length < 3)
                {
                    continue;
                }

                var mappedInstrumentName = fields[1].Trim();
                var lisCode = fields[2].Trim();
                if (mappedInstrumentName.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return lisCode;
                }
            }
            LogMappingMismatchDebugOnce("LIS", trackInstrumentName, mappingText);
            return string.Empty;
        }
        /// <summary>
        /// Uses the same entry format, but returns the instrument_no of the configured instrument
        /// whose trimmed name equals the entry's first field. With the example mapping above and
        /// trigger AU_A it looks up the instrument named AU-1. Only the first matching entry is
        /// tried. Either no entry match, or a match with no such instrument, logs one INS mismatch
        /// and returns empty.
        /// </summary>
        private string GetInstrumentNoFromMapping(string trackInstrumentName, string mappingText)
        {
            if (string.IsNullOrWhiteSpace(mappingText))
            {
                return string.Empty;
            }
            if (string.IsNullOrWhiteSpace(trackInstrumentName))
            {
                return string.Empty;
            }
            var key = trackInstrumentName.Trim();
            foreach (var mapping in mappingText.Split('|'))
            {
                if (string.IsNullOrWhiteSpace(mapping))
                {
                    continue;
                }
                var fields = mapping.Split(new[] { ',', '，' }, StringSplitOptions.None);
                if (fields.Length < 3)
                {
                    continue;
                }
                var mappedInstrumentName = fields[0].Trim();
                var mappedUploadName = fields[1].Trim();
                var lisCode = fields[2].Trim();
                if (mappedUploadName.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    // A null instrument name compares as empty, and a found instrument with no
                    // number also yields empty.
                    var instrumentNo = AppData.Instance.Instruments.FirstOrDefault(i => (i.instrument_name ?? string.Empty).Trim().Equals(mappedInstrumentName, StringComparison.OrdinalIgnoreCase))?.instrument_no ?? string.Empty;
                    if (string.IsNullOrEmpty(instrumentNo))
                    {
                        LogMappingMismatchDebugOnce("INS", trackInstrumentName, mappingText);
                    }
                    return instrumentNo;
                }
            }
            LogMappingMismatchDebugOnce("INS", trackInstrumentName, mappingText);
            return string.Empty;
        }
    }
}
