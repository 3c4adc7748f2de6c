/*
 * A plain record for one automation entry, pointing to its automation type by integer id and to a
 * customer by a string id.
 */
namespace Model.APIModel
{
    public class Automation
    {
        public Automation() { }

        /// <summary>
        /// id
        /// </summary>
        public int automation_type_id { get; set; }

        public bool enable { get; set; }

        public string automation_no { get; set; }

        public string customer_id { get; set; }

        public string automation_code { get; set; }

        public string automation_name { get; set; }
    }
}
