namespace Model.DIRUI
{
    public class QAK
    {
        public QAK()
        {

        }
        public string QueryTag { get; set; }
        public string QueryResponseStatus { get; set; }
    }
}
