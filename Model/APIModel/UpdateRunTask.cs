/*
 * A run task update by id; is_run here is an int and update_time a string.
 */
namespace Model.APIModel
{
    public class UpdateRunTask
    {
        public int id { get; set; }
        public int is_run { get; set; }

        public string update_time { get; set; }
    }
}
