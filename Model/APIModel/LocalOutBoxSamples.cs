/*
 * A local row recording a sample number against an integer instrument code, with add and update
 * times and an isOutBox flag.
 */
using System;
namespace Model.APIModel
{
    public  class LocalOutBoxSamples
    {
        public int ID { get; set; }

        public int instrumentCode { get; set; }
        public string sampleNo { get; set; }

        public DateTime addTime { get; set; }

        public DateTime updateTime { get; set; }

        public bool isOutBox { get; set; }
    }
}
