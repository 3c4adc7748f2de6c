/*
 * A local row holding one order's content as a string, with add and update times and an isUpload
 * flag.
 */
using System;

namespace Model.APIModel
{
    public class LocalOrder
    {
        public int ID { get; set; }

        public string OrderContent {get;set;}

        public DateTime addTime { get; set; }

        public DateTime updateTime { get; set; }

        public bool isUpload { get; set; }
    }
}
