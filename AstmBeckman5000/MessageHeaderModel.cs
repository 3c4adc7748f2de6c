/*
 * Builds the text of an H (header) record. The constructor fills every field with defaults: record
 * type "H", the delimiter text, sender "RMSTOOLS", version "1", and the local time formatted
 * yyyyMMddHHmmss. GetMessageString joins the fields of the model passed to it with '|' in a fixed
 * order. It reads from its argument, not from the instance it is called on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AstmBeckman5000
{
    /// <summary>
    /// H|\^&|||RMSTOOLS^V1.0|||||||1|20251129083458
    /// 消息头
    ///    H    Message Header
    ///    2    \^&    Delimiters
    ///    3        Message Control ID
    ///    4        Access Password
    ///    5    RMSTOOLS^V1.0    Sender Name
    ///    6        Sender Street Address
    ///    7        Sender Place Of Residence
    ///    8        Sender Telephone Number
    ///    9        Characteristics of Sender
    ///    10        Receiver ID
    ///    11        Comment Special Instructions
    ///    12        Processing ID
    ///    13    1        Version Number
    ///    14    20251129083458    Date and Time of Message
    /// </summary>
    public class MessageHeaderModel
    {
        public string RecordIdentifier { get; set; }
        public string Delimiters { get; set; }
        public string MessageControlID { get; set; }
        public string AccessPassword { get; set; }
        public string SenderName { get; set; }
        public string SenderStreetAddress { get; set; }
        public string ReservedField { get; set; }
        public string SenderTelephoneNumber { get; set; }
        public string CharacteristicsofSender { get; set; }
        public string ReceiverID { get; set; }
        public string CommentSpecialInstructions { get; set; }
        public string ProcessingID { get; set; }
        public string VersionNumber { get; set; }
        public string DateTimeofMessage { get; set; }

        public MessageHeaderModel()
        {
            RecordIdentifier = "H";
            Delimiters = @"\^&";
            MessageControlID = "";
            AccessPassword = "";
            SenderName = "RMSTOOLS";
            SenderStreetAddress = "";
            ReservedField = "";
            SenderTelephoneNumber = "";
            CharacteristicsofSender = "";
            ReceiverID = "";
            CommentSpecialInstructions = "";
            ProcessingID = "";
            VersionNumber = "1";
            // The timestamp is taken once, at construction. A model kept and sent later still
            // carries its creation time unless DateTimeofMessage is reset.
            DateTimeofMessage = DateTime.Now.ToString("yyyyMMddHHmmss");
        }
        public string GetMessageString(MessageHeaderModel msh)
        {
            // The order of these Add calls fixes each field's position in the output, so
            // reordering them shifts every later field. With the defaults, the result is
            // "H|\^&|||RMSTOOLS||||||||1|" followed by the timestamp.
            List<string> list = new List<string>();
            list.Add(msh.RecordIdentifier);
            list.Add(msh.Delimiters);
            list.Add(msh.MessageControlID);
            list.Add(msh.AccessPassword);
            list.Add(msh.SenderName);
            list.Add(msh.SenderStreetAddress);
            list.Add(msh.ReservedField);
            list.Add(msh.SenderTelephoneNumber);
            list.Add(msh.CharacteristicsofSender);
            list.Add(msh.ReceiverID);
            list.Add(msh.CommentSpecialInstructions);
            list.Add(msh.ProcessingID);
            list.Add(msh.VersionNumber);
            list.Add(msh.DateTimeofMessage);
            // string.Join writes a null element as an empty string, so a property set to null
            // produces an empty field rather than an error.
            return   string.Join("|", list);
        }

    }
}
