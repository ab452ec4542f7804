/*
 * Holds one schedule entry: its days, hour and configuration id.
 */
namespace sqlLite
{
    public class ScheduleClass
    {
        public string Day { get; set; }

        public string Hour { get; set; }

        public int IdConfig { get; set; }
    }
}
