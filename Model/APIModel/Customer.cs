/*
 * A plain record for a customer: code, name, address, enable flag, integer id, and create and
 * update times.
 */
using System;

namespace Model.APIModel
{
    public class Customer
    {
        /// <summary>
        /// The constructor does nothing, so strings stay null and both times stay at
        /// DateTime.MinValue until assigned.
        /// </summary>
        public Customer() { }

        public DateTime update_time { get; set; }

        public string address { get; set; }

        public DateTime create_time { get; set; }

        public bool enable { get; set; }

        /// <summary>
        /// Id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string customer_name { get; set; }

        public string customer_code { get; set; }
    }
}
