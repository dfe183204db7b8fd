namespace WebService.Utils
{
    /// <summary>
    /// The log4net loggers of the service, one for each process
    /// </summary>
    public class Log4NetInstance
    {
        public enum Processes
        {
            EvraFenAPIRequestProcess
        }
    }
}
