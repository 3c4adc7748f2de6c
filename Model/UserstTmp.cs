/*
 * User account row: name, code, password, login time and enable flag, plus base fields.
 */
using System;

namespace Model
{
    public class Users : BaseModel
    {
        public string UserName { get; set; }
        public string UserCode { get; set; }
        public string Password { get; set; }
        public DateTime LoginDateTime { get; set; }
        public bool Enable { get; set; }
    }
}
