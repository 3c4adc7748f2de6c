/*
 * Seeds and changes rows in the beckman tables Programmation, TestProg, ANALYSE, CHIMANA and
 * CHIMIE for a sample code. CreateData writes a fixed demo tube and sample through raw SQL on the
 * dal. It first deletes leftover rows and makes sure dictionary rows exist, so that its INSERT ...
 * SELECT finds a CHIID. The public update and delete methods use FreeSql. They turn the sample
 * code into lists of TUBID or ProgID through Programmation, and into CHIID lists through CHIMIE
 * type or CHIMANA codes. They then run one IN-filtered statement only when every list it needs is
 * non-empty, and otherwise return 0. Each one logs the generated SQL and an outcome phrase, and
 * the status updates also log ANALYSE snapshots before and after.
 */
using RMSDal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Common;
using NLog;
using RMSModel;
using FreeSql;

namespace RMSBll
{
    public class TestProgBll
    {
        /// <summary>
        /// Raw-SQL access used only by CreateData and its two private helpers; every other method
        /// goes through RmsFreeSql.Instance instead.
        /// </summary>
        private TestProgDal dal = new TestProgDal();

        /// <summary>
        /// Seeds one Programmation row (TUBID 100001, SAMPLEID QC1001) and ANALYSE rows for the
        /// codes A95 and U045. The order is required: cleanup, then the Programmation insert, then
        /// the dictionary rows, and only then the ANALYSE inserts that join on CHIMANA.
        /// </summary>
        public void CreateData()
        {
            // 避免上一轮数据残留，先清理 demo 固定键的相关行。
            ClearDemoRowsBeforeCreate(100001, "QC1001");

            string[] chianacodes = { "A95", "U045" };
            string sql = "INSERT INTO beckman.Programmation (TUBID, SAMPLEID) VALUES (@tubId, @sampleId)";
            dal.ExecuteNonQuery(
                sql,
                new SqlParameter("@tubId", 100001),
                new SqlParameter("@sampleId", "QC1001"));
            // Each code gets its own fallback CHIID by array position, so A95 uses 990001 and U045
            // uses 990002, both with ANAID 2000; these IDs are used only when CHIMANA lacks the
            // code.
            for (int i = 0; i < chianacodes.Length; i++)
            {
                // 保证 SQL 里用到的 CHIMANA 一定存在：
                // 历史脏数据/默认库可能没有该字典行，会导致 INSERT ... SELECT 插入 0 行。
                EnsureDemoChimieAndChimanaIfMissing(chianacodes[i], 990001 + i, 2000);
            }

            // No fixed seed is given, so the ACHARGER value picked for each code can differ
            // between runs and between the two codes.
            Random rnd = new Random(); // 创建随机数对象
            foreach (string chianacode in chianacodes)
            {
                int acharger = rnd.Next(0, 2); // 0~1

                // One ANALYSE row is inserted per CHIMANA row that has this code. Several matching
                // CHIMANA rows give several ANALYSE rows, and none gives none.
                sql = @"INSERT INTO beckman.ANALYSE (TUBID, CHIID, ACHARGER)
                        SELECT @tubId, c.CHIID, @acharger
                        FROM beckman.CHIMANA c
                        WHERE c.CHIANACODE = @chianacode";

                dal.ExecuteNonQuery(
                    sql,
                    new SqlParameter("@tubId", 100001),
                    new SqlParameter("@chianacode", chianacode),
                    new SqlParameter("@acharger", acharger));
            }
        }

        /// <summary>
        /// 演示数据预清理：只删除 demo 固定键（TUBID=100001 / SAMPLEID=QC1001）的相关行。
        /// 目的：在 CreateData 开始前，确保本脚本生成/需要的“新数据”不会因为历史行存在而无法重新插入。
        /// </summary>
        private void ClearDemoRowsBeforeCreate(int tubId, string sampleId)
        {
            // 1) 先清 beckman.ANALYSE
            string sql = "DELETE FROM beckman.ANALYSE WHERE TUBID = @tubId";
            // Removes every ANALYSE row of the tube whatever its CHIID, so rows for codes other
            // than the demo ones on tube 100001 go too.
            dal.ExecuteNonQuery(sql, new SqlParameter("@tubId", tubId));

            // 2) 再清 beckman.TestProg（按 sampleid 找到 ProgID）
            sql = @"DELETE FROM beckman.TestProg WHERE ProgID IN (SELECT ProgID FROM beckman.Programmation WHERE sampleid = @sampleId)";
            // The subquery finds the ProgIDs through Programmation, so this has to run before step
            // 3. If it ran after, those rows would be gone and the TestProg rows would stay.
            dal.ExecuteNonQuery(sql, new SqlParameter("@sampleId", sampleId));

            // 3) 最后清 beckman.Programmation
            sql = "DELETE FROM beckman.Programmation WHERE TUBID = @tubId AND SAMPLEID = @sampleId";
            // Only a row matching both keys is deleted; a Programmation row with SAMPLEID QC1001
            // but another TUBID survives, although its TestProg rows were already removed in step
            // 2.
            dal.ExecuteNonQuery(sql, new SqlParameter("@tubId", tubId), new SqlParameter("@sampleId", sampleId));
        }

        /// <summary>
        /// CreateData 使用 SELECT 从 CHIMANA 过滤插入：如果库中缺该 CHIANACODE，则 INSERT 会 0 行。
        /// 这里保证字典行存在。
        /// </summary>
        private void EnsureDemoChimieAndChimanaIfMissing(string chianacode, int chiid, int anaid)
        {
            // CHICODE is capped at 12 characters: a 15-character code keeps its first 12, while
            // A95 and U045 pass through unchanged.
            string chiCode = chianacode.Length > 12 ? chianacode.Substring(0, 12) : chianacode;

            // Runs as one batch keyed on the code. When CHIMANA already has the code, nothing is
            // written, even if that row points to a different CHIID. Otherwise a CHIMIE row is
            // added only if chiid is unused, so an existing CHIMIE 990001 is reused as it is.
            // CHIMANA is then linked to chiid in either case.
            string sql = @"
IF NOT EXISTS (SELECT 1 FROM beckman.CHIMANA WHERE CHIANACODE = @chianacode)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM beckman.CHIMIE WHERE CHIID = @chiid)
        INSERT INTO beckman.CHIMIE (CHIID, CHILIBELLE, CHICODE, CHINATURE, CHIMODE, chiType)
        VALUES (@chiid, @chilibelle, @chicode, 0, 'N', 0);
    INSERT INTO beckman.CHIMANA (CHIID, ANAID, CHIANACODE) VALUES (@chiid, @anaid, @chianacode);
END";

            dal.ExecuteNonQuery(
                sql,
                new SqlParameter("@chianacode", chianacode),
                new SqlParameter("@chiid", chiid),
                new SqlParameter("@anaid", anaid),
                new SqlParameter("@chilibelle", $"SmartQC测试-{chianacode}"),
                new SqlParameter("@chicode", chiCode));
        }

        /// <summary>
        /// The columns get no type, so they default to string, and the int values assigned later
        /// are stored as their text.
        /// </summary>
        private static DataTable CreateDataTable(params string[] columns)
        {
            DataTable dt = new DataTable();
            foreach (var c in columns)
            {
                dt.Columns.Add(c);
            }
            return dt;
        }

        /// <summary>
        /// Turns ANALYSE entities into a table used only for debug logging. Null nullable fields
        /// become DBNull so the formatter prints them as (DBNull), and includeTubId puts a TUBID
        /// column first.
        /// </summary>
        private static DataTable BuildAnalyseStatusTable(IEnumerable<BeckmanANALYSE> rows, bool includeTubId)
        {
            DataTable dt = includeTubId
                ? CreateDataTable("TUBID", "CHIID", "ACHARGER")
                : CreateDataTable("CHIID", "ACHARGER");
            foreach (var r in rows)
            {
                var row = dt.NewRow();
                if (includeTubId)
                {
                    row["TUBID"] = r.TUBID.HasValue ? (object)r.TUBID.Value : DBNull.Value;
                }
                row["CHIID"] = r.CHIID.HasValue ? (object)r.CHIID.Value : DBNull.Value;
                row["ACHARGER"] = r.ACHARGER.HasValue ? (object)r.ACHARGER.Value : DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Collects the ProgID of each Programmation row with this Sampleid. Null ProgIDs are
        /// filtered in SQL so the .Value projection never meets one, and duplicates are kept.
        /// </summary>
        private List<int> GetProgIdsBySample(string samplecode)
        {
            var select = RmsFreeSql.Instance
                .Select<BeckmanProgrammation>()
                .Where(a => a.Sampleid == samplecode && a.ProgID != null);
            logger.Debug("FreeSql Select SQL: " + select.ToSql());
            return select.ToList(a => a.ProgID.Value);
        }

        /// <summary>
        /// Same lookup as GetProgIdsBySample but for Tubid. An unknown sample gives an empty list,
        /// which every caller treats as nothing to touch.
        /// </summary>
        private List<int> GetTubIdsBySample(string samplecode)
        {
            var select = RmsFreeSql.Instance
                .Select<BeckmanProgrammation>()
                .Where(a => a.Sampleid == samplecode && a.Tubid != null);
            logger.Debug("FreeSql Select SQL: " + select.ToSql());
            return select.ToList(a => a.Tubid.Value);
        }

        /// <summary>
        /// Gives the CHIIDs of CHIMIE rows whose ChiType equals the argument; the callers in this
        /// class pass only 1.
        /// </summary>
        private List<int> GetChiIdsByType(int chiType)
        {
            var select = RmsFreeSql.Instance
                .Select<BeckmanCHIMIE>()
                .Where(a => a.ChiType == chiType && a.CHIID != null);
            logger.Debug("FreeSql Select SQL: " + select.ToSql());
            return select.ToList(a => a.CHIID.Value);
        }

        /// <summary>
        /// A null sequence counts as empty. Blank codes are dropped and duplicates merged, and if
        /// nothing is left it returns an empty list without querying.
        /// </summary>
        private List<int> GetChiIdsByCodes(IEnumerable<string> chianacodes)
        {
            string[] codes = (chianacodes ?? Array.Empty<string>())
                .Where(a => !string.IsNullOrWhiteSpace(a))
                .Distinct()
                .ToArray();
            if (codes.Length == 0)
            {
                return new List<int>();
            }
            var select = RmsFreeSql.Instance
                .Select<BeckmanCHIMANA>()
                .Where(a => a.CHIID != null && codes.Contains(a.CHIANACODE));
            logger.Debug("FreeSql Select SQL: " + select.ToSql());
            return select.ToList(a => a.CHIID.Value);
        }

        /// <summary>
        /// Runs two queries: tube IDs first, then the ANALYSE rows on those tubes sorted by TUBID
        /// and then CHIID.
        /// </summary>
        private List<BeckmanANALYSE> GetAnalyseRowsBySample(string samplecode)
        {
            List<int> tubIds = GetTubIdsBySample(samplecode);
            if (tubIds.Count == 0)
            {
                return new List<BeckmanANALYSE>();
            }
            var select = RmsFreeSql.Instance
                .Select<BeckmanANALYSE>()
                .Where(a => a.TUBID != null && tubIds.Contains(a.TUBID.Value))
                .OrderBy(a => a.TUBID)
                .OrderBy(a => a.CHIID);
            logger.Debug("FreeSql Select SQL: " + select.ToSql());
            return select.ToList();
        }

        /// <summary>
        /// Needs both a tube and a code match; if either list is empty it returns empty without
        /// querying ANALYSE. The result is ordered by CHIID only.
        /// </summary>
        private List<BeckmanANALYSE> GetAnalyseRowsBySampleAndCodes(string samplecode, string[] chianacodes)
        {
            List<int> tubIds = GetTubIdsBySample(samplecode);
            List<int> chiIds = GetChiIdsByCodes(chianacodes);
            if (tubIds.Count == 0 || chiIds.Count == 0)
            {
                return new List<BeckmanANALYSE>();
            }
            var select = RmsFreeSql.Instance
                .Select<BeckmanANALYSE>()
                .Where(a => a.TUBID != null && tubIds.Contains(a.TUBID.Value) && a.CHIID != null && chiIds.Contains(a.CHIID.Value))
                .OrderBy(a => a.CHIID);
            logger.Debug("FreeSql Select SQL: " + select.ToSql());
            return select.ToList();
        }

        /// <summary>
        /// 导出 DataTable 的列与行，便于调试时肉眼对比表数据。
        /// </summary>
        private static string FormatDataTableForDebug(DataTable dt)
        {
            if (dt == null)
            {
                return "(DataTable 为 null)";
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("[查询Table结果] 行数={0}, 列数={1}", dt.Rows.Count, dt.Columns.Count));
            if (dt.Columns.Count == 0)
            {
                return sb.ToString().TrimEnd();
            }
            var cols = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName);
            sb.AppendLine(string.Join(" | ", cols));
            foreach (DataRow row in dt.Rows)
            {
                var line = row.ItemArray.Select(v => (v == DBNull.Value) ? "(DBNull)" : Convert.ToString(v));
                sb.AppendLine(string.Join(" | ", line));
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Maps the affected-row count to a log phrase. Negative is reported as unexpected and
        /// positive as success. Zero counts as failure, and callers also pass 0 when their lookup
        /// lists were empty.
        /// </summary>
        private static string FormatNonQueryDebugOutcome(int affectedRows)
        {
            if (affectedRows < 0)
            {
                return $"失败, 影响行数:{affectedRows}(非预期返回值)";
            }
            if (affectedRows > 0)
            {
                return $"成功, 影响行数:{affectedRows}";
            }
            return "失败(无匹配记录或未删除/未更新), 影响行数:0";
        }

        /// <summary>
        /// 将质控编程表状态更新为3
        /// </summary>
        /// <param name="samplecode"></param>
        /// <returns></returns>
        public int ChangeTestProgSatusTo3(string samplecode)
        {
            // ProgIDs are found first so the update can filter with IN. With no Programmation
            // match the update is skipped and 0 is both logged and returned.
            List<int> progIds = GetProgIdsBySample(samplecode);
            int affected = 0;
            if (progIds.Count > 0)
            {
                var update = RmsFreeSql.Instance
                    .Update<BeckmanTestProg>()
                    .Set(a => a.TestProgStatus, 3)
                    .Where(a => progIds.Contains(a.ProgID));
                logger.Debug("FreeSql Update SQL: " + update.ToSql());
                affected = update.ExecuteAffrows();
            }
            logger.Debug($"103[ChangeTestProgSatusTo3]更新质控编程消息{samplecode}的 【beckman.TestProg表】, {FormatNonQueryDebugOutcome(affected)}");
            logger.Debug($"FreeSql Update beckman.TestProg, sampleid={samplecode}, TestProgStatus=3");
            return affected;
        }

        /// <summary>
        /// 删除TestProg表中数据
        /// </summary>
        /// <param name="samplecode"></param>
        /// <returns></returns>
        public int DeleteTestProgSatus(string samplecode)
        {
            // Deletes every TestProg row whose ProgID belongs to the sample; with no match nothing
            // is sent to the database and 0 is returned.
            List<int> progIds = GetProgIdsBySample(samplecode);
            int affected = 0;
            if (progIds.Count > 0)
            {
                var del = RmsFreeSql.Instance
                    .Delete<BeckmanTestProg>()
                    .Where(a => progIds.Contains(a.ProgID));
                logger.Debug("FreeSql Delete SQL: " + del.ToSql());
                affected = del.ExecuteAffrows();
            }
            logger.Debug($"103[DeleteTestProgSatus]删除质控编程消息{samplecode}的 【beckman.TestProg表】, {FormatNonQueryDebugOutcome(affected)}");
            logger.Debug($"FreeSql Delete beckman.TestProg, sampleid={samplecode}");
            return affected;
        }

        /// <summary>
        /// 删除试管里虚拟项目
        /// </summary>
        /// <param name="samplecode"></param>
        /// <returns></returns>
        public int DeleteVirTest(string samplecode)
        {
            // Removes only ANALYSE rows that sit on this sample's tubes and whose CHIID belongs to
            // a ChiType 1 CHIMIE row. If either list is empty, the delete is skipped.
            List<int> tubIds = GetTubIdsBySample(samplecode);
            List<int> chiIds = GetChiIdsByType(1);
            int affected = 0;
            if (tubIds.Count > 0 && chiIds.Count > 0)
            {
                var del = RmsFreeSql.Instance
                    .Delete<BeckmanANALYSE>()
                    .Where(a => a.TUBID != null && tubIds.Contains(a.TUBID.Value) && a.CHIID != null && chiIds.Contains(a.CHIID.Value));
                logger.Debug("FreeSql Delete SQL: " + del.ToSql());
                affected = del.ExecuteAffrows();
            }
            logger.Debug($"103[DeleteVirTest]删除质控虚拟项目{samplecode}, {FormatNonQueryDebugOutcome(affected)}");
            logger.Debug($"FreeSql Delete beckman.ANALYSE, sampleid={samplecode}, chiType=1");
            return affected;
        }

        /// <summary>
        /// 删除试管里虚拟项目（排除CNM3000）
        /// </summary>
        /// <param name="samplecode"></param>
        /// <returns></returns>
        public int DeleteVirTestExceptCNM3000(string samplecode)
        {
            List<int> tubIds = GetTubIdsBySample(samplecode);
            List<int> chiIds = GetChiIdsByType(1);
            // If no CHIMANA row has the code CNM3000, this list is empty and the exclusion filters
            // nothing. The method then behaves like DeleteVirTest(samplecode).
            List<int> cnm3000ChiIds = GetChiIdsByCodes(new[] { "CNM3000" });
            int affected = 0;
            if (tubIds.Count > 0 && chiIds.Count > 0)
            {
                var del = RmsFreeSql.Instance
                    .Delete<BeckmanANALYSE>()
                    .Where(a => a.TUBID != null && tubIds.Contains(a.TUBID.Value)
                                && a.CHIID != null && chiIds.Contains(a.CHIID.Value)
                                && !cnm3000ChiIds.Contains(a.CHIID.Value));
                logger.Debug("FreeSql Delete SQL: " + del.ToSql());
                affected = del.ExecuteAffrows();
            }
            logger.Debug($"103[DeleteVirTest]删除质控虚拟项目{samplecode}(保留CNM3000), {FormatNonQueryDebugOutcome(affected)}");
            logger.Debug($"FreeSql Delete beckman.ANALYSE, sampleid={samplecode}, chiType=1, excludeCode=CNM3000");
            return affected;
        }

        /// <summary>
        /// 删除试管里虚拟项目
        /// </summary>
        /// <param name="samplecode"></param>
        /// <param name="CHICODE"></param>
        /// <returns></returns>
        public int DeleteVirTest(string samplecode, string CHICODE)
        {
            List<int> tubIds = GetTubIdsBySample(samplecode);
            // The value is matched against CHIMANA.CHIANACODE through GetChiIdsByCodes. A null or
            // blank value gives no IDs, and so no delete and a result of 0.
            List<int> chiIds = GetChiIdsByCodes(new[] { CHICODE });
            int affected = 0;
            if (tubIds.Count > 0 && chiIds.Count > 0)
            {
                var del = RmsFreeSql.Instance
                    .Delete<BeckmanANALYSE>()
                    .Where(a => a.TUBID != null && tubIds.Contains(a.TUBID.Value) && a.CHIID != null && chiIds.Contains(a.CHIID.Value));
                logger.Debug("FreeSql Delete SQL: " + del.ToSql());
                affected = del.ExecuteAffrows();
            }
            logger.Debug($"103[DeleteVirTest]删除质控{samplecode}的虚拟项目(CHICODE={CHICODE}), {FormatNonQueryDebugOutcome(affected)}");
            logger.Debug($"FreeSql Delete beckman.ANALYSE, sampleid={samplecode}, CHICODE={CHICODE}");
            return affected;
        }

        /// <summary>
        /// 修改试管中的质控项目的状态
        /// </summary>
        /// <param name="samplecode"></param>
        /// <param name="old_status"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public int UpdateAchargerSatus(string samplecode, int old_status, int status)
        {
            // 更新前后各查询一次并输出查询结果
            logger.Debug("===================更新前查询=============================");
            // The tube list is looked up again on its own at the update, so the snapshot and the
            // update each run their own Programmation query. This before-snapshot shows TUBID,
            // while the after-snapshot leaves it out.
            DataTable dtBefore = BuildAnalyseStatusTable(GetAnalyseRowsBySample(samplecode), true);
            logger.Debug($"更新前查询执行 FreeSql Select beckman.ANALYSE, sampleid={samplecode}");
            logger.Debug(FormatDataTableForDebug(dtBefore));

            logger.Debug(String.Format("===================查找状态 {0} ，执行状态更新为 {1}=============================", old_status, status));

            List<int> tubIds = GetTubIdsBySample(samplecode);
            int affected = 0;
            if (tubIds.Count > 0)
            {
                // Only rows whose ACHARGER currently equals old_status change. For example,
                // old_status 0 and status 1 on rows with ACHARGER 0, 1 and 0 update two rows and
                // return 2. Rows with a null ACHARGER never match.
                var update = RmsFreeSql.Instance
                    .Update<BeckmanANALYSE>()
                    .Set(a => a.ACHARGER, status)
                    .Where(a => a.ACHARGER == old_status && a.TUBID != null && tubIds.Contains(a.TUBID.Value));
                logger.Debug("FreeSql Update SQL: " + update.ToSql());
                affected = update.ExecuteAffrows();
            }
            logger.Debug($"103[UpdateAchargerSatus]更新质控{samplecode}的状态为{status}, {FormatNonQueryDebugOutcome(affected)}");
            logger.Debug($"FreeSql Update beckman.ANALYSE, sampleid={samplecode}, ACHARGER {old_status}->{status}");
            DataTable dtAfter = BuildAnalyseStatusTable(GetAnalyseRowsBySample(samplecode), false);
            logger.Debug("===================更新后查询=============================");
            logger.Debug("FreeSql Select beckman.ANALYSE, sampleid=" + samplecode);
            logger.Debug(FormatDataTableForDebug(dtAfter));
            logger.Debug("================================================");

            return affected;
        }

        /// <summary>
        /// 修改试管中的质控项目的状态
        /// </summary>
        /// <param name="samplecode"></param>
        /// <param name="status"></param>
        /// <param name="chianacodes"></param>
        /// <returns></returns>
        public int UpdateAchargerSatus(string samplecode, int status, string[] chianacodes)
        {
            // 更新前后各查询一次并输出查询结果
            {
                // The snapshot is limited to rows matching both the sample's tubes and the given
                // codes, the same filter the update below uses.
                DataTable dt = BuildAnalyseStatusTable(GetAnalyseRowsBySampleAndCodes(samplecode, chianacodes), false);
                logger.Debug("===================UpdateAchargerSatus更新前查询=============================");
                // string.Join throws on a null array, so this overload needs chianacodes to be
                // non-null even though GetChiIdsByCodes itself accepts null.
                logger.Debug($"更新前查询执行 FreeSql Select beckman.ANALYSE, sampleid={samplecode}, chianacodes={string.Join(",", chianacodes)}");
                logger.Debug(FormatDataTableForDebug(dt));
            }

            List<int> tubIds = GetTubIdsBySample(samplecode);
            List<int> chiIds = GetChiIdsByCodes(chianacodes);
            int affected = 0;
            if (tubIds.Count > 0 && chiIds.Count > 0)
            {
                var update = RmsFreeSql.Instance
                    .Update<BeckmanANALYSE>()
                    .Set(a => a.ACHARGER, status)
                    .Where(a => a.TUBID != null && tubIds.Contains(a.TUBID.Value) && a.CHIID != null && chiIds.Contains(a.CHIID.Value));
                logger.Debug("FreeSql Update SQL: " + update.ToSql());
                affected = update.ExecuteAffrows();
            }
            logger.Debug($"103[UpdateAchargerSatus]更新质控{samplecode},项目代码{string.Join(",", chianacodes)}的状态为{status}, {FormatNonQueryDebugOutcome(affected)}");
            logger.Debug($"FreeSql Update beckman.ANALYSE, sampleid={samplecode}, chianacodes={string.Join(",", chianacodes)}, ACHARGER={status}");
            DataTable dtAfter = BuildAnalyseStatusTable(GetAnalyseRowsBySampleAndCodes(samplecode, chianacodes), false);
            logger.Debug("===================UpdateAchargerSatus更新后查询=============================");
            logger.Debug($"FreeSql Select beckman.ANALYSE, sampleid={samplecode}, chianacodes={string.Join(",", chianacodes)}");
            logger.Debug(FormatDataTableForDebug(dtAfter));
            logger.Debug("================================================");
            return affected;
        }
        /// <summary>
        /// One static NLog logger for the class; all methods log at Debug level, including the SQL
        /// that FreeSql generates before it runs.
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
