/*
 * Passes caller-supplied SQL and its parameters straight to a new BarcodeReadErrorDal for each
 * write or read.
 */
using IDCBLL;
using RALMETECDal;
using MelneRo;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace RALMETECBll
{
    public class BarcodeReadErrorBll
    {
        public int UpdateInsertBarcodeReadError(string sql, params SqlParameter[] parameters)
        {
            return new BarcodeReadErrorDal().UpdateInsertBarcodeError(sql, parameters);

        }
        public IEnumerable<BarcodeReadError> GetBarcodeReadErrorList(string sql, params SqlParameter[] parameters)
        {
            // The as cast returns null whenever the DAL result is not a List<BarcodeReadError>.
            return new BarcodeReadErrorDal().GetBarcodeErrorList(sql, parameters) as List<BarcodeReadError>;


        }
    }
}
