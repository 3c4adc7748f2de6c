/*
 * Deletes every record tied to a QC sample id from the beckman schema, using one parameterised SQL
 * batch passed to the data-access layer. There are two variants for two table layouts. V8 clears a
 * shorter set of tables. V12 also clears trace, order, routing and history tables and detaches
 * MiscField rows. Each batch deletes dependent rows first and the TUBE rows last, because every
 * statement finds its targets through the TUBE rows that match the sample id.
 */
using RMSDal;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace RMSBll
{
    public class DeleteQcSampleBll
	{
		/// <summary>
		/// One data-access instance per business object, shared by both delete methods.
		/// </summary>
		private readonly DeleteQcSampleDal dal = new DeleteQcSampleDal();

		/// <summary>
		/// Returns whatever the data-access layer's ExecuteNonQuery reports for the whole batch. If
		/// no TUBE row carries the sample id, every subquery is empty and nothing is deleted.
		/// </summary>
		public int DeleteQcSampleV8(string sampleid)
		{
			// Child tables keyed by dosid or tubid go first, and the final TUBE delete must stay
			// last, because once those rows are gone the later subqueries would match nothing. The
			// last statement deletes by dosid, so it removes every tube in any dossier that holds
			// the sample. For example, in a dossier with tubes A and B where only A has the sample
			// id, both A and B are removed.
			string strSql = @"delete from beckman.TRACERULE where dosid in (select beckman.TUBE.DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid)
                      delete from beckman.deferwork where dosid in (select beckman.TUBE.DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                      delete from beckman.scandata where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid)
                      delete from beckman.resultat where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid)
                      delete from beckman.run where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                      delete from beckman.analyse where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid)
                      delete from beckman.tubehisto where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid)
                      delete from beckman.demande where dosid in (select beckman.TUBE.DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid)
                      delete from beckman.tube where dosid in (select beckman.TUBE.DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid)";
			// Every statement in the batch refers to this single @sampleid parameter.
			SqlParameter[] p = new SqlParameter[] { new SqlParameter("@sampleid", sampleid) };
			return dal.ExecuteNonQuery(strSql, p);
		}
		/// <summary>
		/// Same contract as DeleteQcSampleV8 but over the larger table set. The final TUBE delete
		/// matches on SAMPLEID alone, so other tubes in the same dossier remain, while their
		/// demande rows, deleted by dosid, do not.
		/// </summary>
		public int DeleteQcSampleV12(string sampleid)
		{
			try
			{
				// The order follows the lookups. TraceRule is found through TraceGroupRule and
				// TraceTriggerRule, testprog through programmation, testHisto through tubeHisto,
				// TestOrder through TubeOrder, and RoutePlanTest through RoutePlanDestination and
				// RoutePlan, so each child is deleted before the rows its lookup reads. MiscField
				// rows are kept, but their tubid, anaid, runid and resid are set to 0 before the
				// tubes go, because that update joins on tube.
				string strSql = @"DELETE FROM BECKMAN.TraceRule WHERE tracegroupid IN (SELECT tracegroupid FROM BECKMAN.TraceGroupRule tgr INNER JOIN BECKMAN.TraceTriggerRule ttr ON tgr.tracetriggerid = ttr.tracetriggerid
                         WHERE DOSID IN (select DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid))
                         DELETE FROM BECKMAN.TraceGroupRule WHERE tracetriggerid IN (SELECT tracetriggerid FROM BECKMAN.TraceTriggerRule WHERE DOSID IN (select DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid)) 
                        DELETE FROM BECKMAN.TraceTriggerRule WHERE DOSID IN (select DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.msgrule where dosid in (select beckman.TUBE.DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.ruledemande where dosid  in (select beckman.TUBE.DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.deferwork where dosid in (select beckman.TUBE.DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.scandata where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.resultat where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.run where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.analyse where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.testprog from beckman.testprog,beckman.programmation where testprog.progid=programmation.progid and programmation.tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.testHisto from beckman.testHisto inner join beckman.tubeHisto on testhisto.tubeHistoID=tubeHisto.tubehistoid and tubeHisto.tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.tubehisto where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.programmation where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        DELETE FROM BECKMAN.TestOrder WHERE OrderID IN (SELECT OrderID FROM BECKMAN.TubeOrder WHERE tubid IN (select TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid)) 
                        DELETE FROM BECKMAN.TubeOrder WHERE tubid IN (select TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.aliquot where tubid in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        DELETE t FROM BECKMAN.RoutePlanTest t INNER JOIN BECKMAN.RoutePlanDestination dest ON t.RoutePlanDestinationID = dest.RoutePlanDestID INNER JOIN BECKMAN.RoutePlan rp  ON rp.RoutePlanID = dest.RoutePlanID WHERE rp.TubID IN (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        DELETE dest FROM BECKMAN.RoutePlanDestination dest INNER JOIN BECKMAN.RoutePlan rp ON rp.RoutePlanID=dest.RoutePlanID WHERE rp.TubID IN (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        DELETE e FROM BECKMAN.RoutePlanException  e INNER JOIN BECKMAN.RoutePlan rp ON rp.RoutePlanID=e.RoutePlanID WHERE rp.TubID IN (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        DELETE FROM BECKMAN.RoutePlan WHERE TubID in (select beckman.TUBE.TUBID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        update beckman.MiscField set tubid=0,anaid=0,runid=0,resid=0 from beckman.MiscField,beckman.tube where tube.tubid=MiscField.tubid and tube.dosid in (select beckman.TUBE.DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid) 
                        delete from beckman.demande where dosid in (select beckman.TUBE.DOSID from beckman.TUBE where TUBE.SAMPLEID=@sampleid)
                        delete from beckman.tube  where TUBE.SAMPLEID=@sampleid";
				SqlParameter[] p = new SqlParameter[] { new SqlParameter("@sampleid", sampleid) };
				return dal.ExecuteNonQuery(strSql, p);
			}
			catch (Exception ex)
			{
				// Any failure, including a SqlException raised by the batch, passes on to the
				// caller.
				throw ex;
			}
		}

	}
}
