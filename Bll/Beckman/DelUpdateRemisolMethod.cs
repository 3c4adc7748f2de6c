/*
 * Reads and edits test-programming tables in the SQL Server database named by the RMConnStr
 * connection string, through DBHelper.SqlServerHelper. Each method fills typed parameters, runs
 * one statement and reduces the outcome to a simple value: an item ID, true when at least one row
 * changed, or the first matching test item. The deletes and the update find their rows through the
 * sample ID, via the sample's tubes or its latest record in the Programmation table. They
 * therefore affect nothing unless that table already holds the sample.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace BLL.Beckman
{
    /// <summary>
    /// 测试项目类
    /// </summary>
    public  class DelUpdateRemisolMethod
    {
         /// <summary>
         /// These static fields are shared by all instances, and the connection string is read
         /// once, when the class is initialized.
         /// </summary>
         private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 数据库连接字符串   
        /// 和业务系统用的同一个连接字符串
        /// </summary>
        static string connstr = Common.Utils.GetConnectionString("RMConnStr");
        /// <summary>
        /// 删除TestProg表状态
        /// </summary>
        static string sqlDeleteTestProgSatus = "Delete From beckman.TestProg  WHERE ProgID in (SELECT top 1 ProgID FROM beckman.Programmation where sampleid = @sampleid order by progid desc)";
        /// <summary>
        /// 更新ACHARGER状态
        /// </summary>
        static string sqlUpdateAchargerSatus = "Update beckman.ANALYSE set ACHARGER=@status WHERE TUBID in (SELECT tubid FROM beckman.Programmation where sampleid = @sampleid)  and CHIID=@chiid";
        /// <summary>
        /// 删除ANALYSE表对应的Tubid关联的虚拟通道
        /// </summary>
        static string sqlDeleteVirTest = "Delete From beckman.ANALYSE where TUBID in (select Tubid from beckman.Programmation where sampleid=@sampleid) and CHIID in (select CHIID from beckman.CHIMIE where chiType=1)";
        /// <summary>
        /// 获取ChiId
        /// </summary>
        static string sqlChiId = "SELECT ChiId  FROM beckman.TestItem ti left join beckman.TestRange tr on ti.Id=tr.TestItemId left join beckman.SampleDetails sd on tr.Id = sd.TestRangeId  where sd.BarCode =@samplecode";

        /// <summary>
        /// Finds the ChiId of the test item whose sample detail carries this barcode, by joining
        /// the item to its ranges and the ranges to sample details.
        /// </summary>
        public int GetChiId(string sampleCode)
        {
            SqlParameter[] sqlParams = new SqlParameter[]
            {
                new SqlParameter("@samplecode",SqlDbType.VarChar)
            };
            sqlParams[0].Value = sampleCode;
            object chiId = DBHelper.SqlServerHelper.ExecuteScalar(connstr, sqlChiId, sqlParams);
            // A null scalar, as when no row matches, maps to 0, so 0 means not found; otherwise
            // the value is parsed from its text, for example 15 gives 15.
            if (chiId !=null)
            {
                return int.Parse(chiId.ToString());
            }
            return 0;
        }
        /// <summary>
        /// 删除Analyse关联的虚拟通道
        /// </summary>
        /// <param name="sampleid">条码号</param>
        /// <returns></returns>
        public bool DeleteVirTest(string sampleid)
        {
            // Targets ANALYSE rows of any tube of the sample whose CHIID belongs to a chiType 1
            // item.
            SqlParameter[] parameters =
            {
                new SqlParameter("@sampleid", SqlDbType.VarChar)

            };
            parameters[0].Value = sampleid;
            // Returns true only if at least one row was deleted; a sample with nothing to remove
            // gives false.
            if (DBHelper.SqlServerHelper.ExcuteNonQuery(connstr, sqlDeleteVirTest, parameters) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 删除TestProg状态
        /// </summary>
        /// <returns></returns>
        public bool DeleteTestProgSatus(string sampleid)
        {
            // Only TestProg rows of the sample's newest programming record, the one with the
            // highest ProgID, are deleted; older records keep theirs.
            string sqlDeleteTestProgSatus = "Delete From beckman.TestProg  WHERE ProgID in (SELECT top 1 ProgID FROM beckman.Programmation where sampleid = @sampleid order by progid desc)";
            SqlParameter[] sqlparameters = new SqlParameter[]
            {
                new SqlParameter("@sampleid",SqlDbType.VarChar),

            };
            sqlparameters[0].Value = sampleid;
            // Returns true when at least one TestProg row was removed.
            if (DBHelper.SqlServerHelper.ExcuteNonQuery(connstr, sqlDeleteTestProgSatus, sqlparameters) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 根据chiid 删除TestProg状态
        /// </summary>
        /// <param name="sampleid"></param>
        /// <param name="chiid"></param>
        /// <returns></returns>
        public bool DeleteTestProgSatus(string sampleid,int chiid)
        {
            // Works like the one-argument overload but is limited to the given chiid, so other
            // tests of the newest record remain.
            string sqlDeleteTestProgSatus = "Delete From beckman.TestProg  WHERE chiid=@chiid and ProgID in (SELECT top 1 ProgID FROM beckman.Programmation where sampleid = @sampleid order by progid desc)";
            SqlParameter[] sqlparameters = new SqlParameter[]
            {
                new SqlParameter("@sampleid",SqlDbType.VarChar),
                new SqlParameter("@chiid",SqlDbType.Int),
            };
            sqlparameters[0].Value = sampleid;
            sqlparameters[1].Value = chiid;
            if (DBHelper.SqlServerHelper.ExcuteNonQuery(connstr, sqlDeleteTestProgSatus, sqlparameters) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 更新ACHARGER体统
        /// </summary>
        /// <param name="sampleid">条码号</param>
        /// <param name="chiid">项目id</param>
        /// <param name="status">状态为1或者0 为1时可用如规则库></param>
        /// <returns></returns>
        public bool UpdateAchargerSatus(string sampleid,int chiid,int status)
        {
            // Every ANALYSE row for any tube of the sample with the given chiid gets the new
            // status; the method returns true when at least one row changed.
            string sqlUpdateAchargerSatus = "Update beckman.ANALYSE set ACHARGER=@status WHERE TUBID in (SELECT tubid FROM beckman.Programmation where sampleid = @sampleid)  and CHIID=@chiid";
            SqlParameter[] sqlparameters = new SqlParameter[]
            {
                new SqlParameter("@status",SqlDbType.Int),
                new SqlParameter("@sampleid",SqlDbType.VarChar),
                new SqlParameter("@chiid",SqlDbType.Int),
            };
            sqlparameters[0].Value = status;
            sqlparameters[1].Value = sampleid;
            sqlparameters[2].Value = chiid;
            if (DBHelper.SqlServerHelper.ExcuteNonQuery(connstr, sqlUpdateAchargerSatus, sqlparameters) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 根据主机名、LIS中心项目名称获取对应的项目code
        /// </summary>
        /// <param name="hosname"></param>
        /// <param name="testname"></param>
        /// <returns></returns>
        public Model.Beckman.RemisolTestItem GetRemisolTestItem(string hosname, string testname)
        {
            // Hosts map to CHIMANA rows by ANAID = 2000 + HOSID, so HOSID 3 matches ANAID 2003;
            // only chiType 0 items with this host name and test label qualify.
            string SQLGetRemisolTestItem = "select c.CHIID as ChiId,c.CHILIBELLE as TestName,c.CHICODE as TestCode,a.CHIANACODE as LisCode  from beckman.CHIMIE c,beckman.CHIMANA a,beckman.HOST h   where c.CHIID=a.CHIID and a.ANAID=(2000+h.HOSID) and c.chiType=0 and h.HOSNAME =@hosname and c.CHILIBELLE=@testname";
            SqlParameter[] sqlparameters = new SqlParameter[]
            {
                new SqlParameter("@hosname",SqlDbType.VarChar),
                new SqlParameter("@testname",SqlDbType.VarChar),

            };
            sqlparameters[0].Value = hosname;
            sqlparameters[1].Value = testname;
            DataTable dt = new DataTable();
            dt = DBHelper.SqlServerHelper.ExcuteDataTable(connstr, SQLGetRemisolTestItem, sqlparameters);
            List<Model.Beckman.RemisolTestItem> remisolTestItems = new List<Model.Beckman.RemisolTestItem>();
            // A null table or an empty result leaves the list empty, so the method returns null.
            if (dt!=null&&dt.Rows.Count>0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Model.Beckman.RemisolTestItem remisolTestItem = new Model.Beckman.RemisolTestItem();
                    // Columns are read by the aliases set in the query, not by the table column
                    // names.
                    remisolTestItem.TestName = dt.Rows[i]["TestName"].ToString();
                    remisolTestItem.ChiId = int.Parse(dt.Rows[i]["ChiId"].ToString());
                    remisolTestItem.TestCode = dt.Rows[i]["TestCode"].ToString();
                    remisolTestItem.LisCode = dt.Rows[i]["LisCode"].ToString();
                    remisolTestItems.Add(remisolTestItem);
                }

            }
            // Every row is mapped, but only the first is returned.
            return remisolTestItems.Count > 0 ? remisolTestItems[0] : null;
        }
    }
}
