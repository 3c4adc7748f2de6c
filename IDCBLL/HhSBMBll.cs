/*
 * Stores and reads sample routing records in the samples table through one HhSBMDal that lives as
 * long as the object. InsertHhSBM2 first looks for a row with the same barcode and from_lo, and
 * inserts only when that lookup returns null, stamping receive_dt with the local time. GetHhSBMs
 * lists every row for a barcode, newest receive_dt first.
 */
using RALMETECDal;
using MelneRo;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace RALMETECBll
{   
    public class HhSBMBll
    {
        private HhSBMDal dal = new HhSBMDal();



        public int InsertHhSBM2(string barcode, HhSBM hhSBM)
        {
            string selectSql = "select id,barcode,from_lo,to_lo,track_to_lo,receive_dt from samples where barcode=@barcode and from_lo=@from_lo";
            SqlParameter[] selectPara = new SqlParameter[] {
                new SqlParameter("@barcode",barcode),
                new SqlParameter("@from_lo",hhSBM.from_lo)
            };
            // Only a null lookup result counts as no match; any other result, even an empty list,
            // skips the insert and returns 0.
            if (dal.GetHhSBMs(selectSql, selectPara) == null)
            {
                string sql = $"insert into samples (barcode,from_lo,to_lo,track_to_lo,receive_dt) values (@barcode,@from_lo,@to_lo,@track_to_lo,@receive_dt)";

                SqlParameter[] para =
                    {
                         new SqlParameter("@barcode",barcode),
                         new SqlParameter("@from_lo",hhSBM.from_lo),
                         new SqlParameter("@to_lo",hhSBM.to_lo),
                         new SqlParameter("@track_to_lo",hhSBM.track_to_lo),
                         new SqlParameter("@receive_dt",System.DateTime.Now)

                    };
                // The insert reuses the barcode argument, not any barcode held in hhSBM.
                return dal.ExcuteNonQurey(sql, para);
            }
            else
            {
                return 0;
            }

        }
        public List<HhSBM> GetHhSBMs(string barcode)
        {
            string sql = "select id,barcode,from_lo,to_lo,track_to_lo,receive_dt from samples where barcode=@barcode ORDER BY receive_dt DESC";
            SqlParameter para1 = new SqlParameter("@barcode", barcode);
            return dal.GetHhSBMs(sql, para1);
        }
    }
}
