/*
 * Loads Programmation rows for a fixed set of analyser ids through ProgrammationDal and returns
 * them as ProgrammationModel objects.
 */
using RMSDal;
using RMSModel;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace RMSBll
{
    public class ProgrammationBll
    {
        public List<ProgrammationModel> GetProgrammationForHalfHour()
        {
            // Keeps rows whose progdatetime is less than 400000 minutes before the current time
            // and whose AnalyseurID is one of the three listed values.
            string strSql = @"SELECT ProgID,Tubid,AnalyseurID,ProgDateTime,HQAnswer,lastdatetime,progtype,progstatus,sampleid,aliquotid,SourceModuleId FROM beckman.Programmation where DATEDIFF(Minute,progdatetime,getdate()) < 400000 and AnalyseurID in (34,35,28)";

            ProgrammationDal rmsdal = new RMSDal.ProgrammationDal();
            // The cast requires GetProgrammations to return a List<ProgrammationModel> at runtime;
            // any other collection type throws InvalidCastException.
            return (List<ProgrammationModel>)rmsdal.GetProgrammations(strSql);
        }
    }
}
