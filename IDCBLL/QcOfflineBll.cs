/*
 * Lists QC samples held in SampleLocator with status 3 or 6 through a new QcOfflineDal, using a
 * fixed query ordered by rack and position.
 */
using RALMETECDal;
using MelneRo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALMETECBll
{
    /// <summary>
    /// QcOfflineBll 的摘要说明
    /// </summary>
    public class QcOfflineBll
    {
        /// <summary>
        /// LIKE '[999,Q]%' matches SampleIDs whose first character is 9, a comma or Q. RackID is
        /// StorageRackID as text for status 3, RackGroupID when RackID is empty, and RackID
        /// otherwise.
        /// </summary>
        string sql = @"select ID, SampleID, (Case When (Status = 3) then Convert(nvarchar(100),StorageRackID) When (RackID='') Then RackGroupID else RackID End) as 'RackID',Position,Case Status When 6 Then 'OFFLine' When 3 Then 'OUTPUT' When 8 Then 'Retrive' end As Status,[When] from SampleLocator where Status in (3,6) and SampleID like '[999,Q]%' order by RackID,Position";
        public IEnumerable<QcOffline> GetQCOffLines()
        {
            return new QcOfflineDal().GetQcOfflines(sql) as List<QcOffline>;
        }

    }
}
