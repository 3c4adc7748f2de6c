/*
 * Plain data record for one row of the local trackmessage table, filled by Bll.LocalSQLite's row
 * mapper.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Model.APIModel
{
    public class LocalTrackMessage
    {
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// 自增消息ID
        /// 记录每一条本地数据库上传服务器成功后返回的消息ID，
        /// 当服务器取完消息后提交已处理消息后，本地数据库同步删除对应消息ID的数据；
        /// </summary>
        public int msgId { get; set; }
        public int automationCode { get; set; }
        public string trackmessage { get; set; }
        public DateTime addTime { get; set; }
        public DateTime updateTime { get; set; }
        /// <summary>
        /// The mapper sets this true when the stored column is empty.
        /// </summary>
        public bool isUpload { get; set; }
    }
}
