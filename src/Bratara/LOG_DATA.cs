namespace Bratara
{
    /// <summary>
    /// 로그 관련 데이터
    /// </summary>
    public sealed class LOG_DATA
    {
        /// <summary>
        /// A log message with its stack trace and log type.
        /// </summary>
        public string           LOG;
        public string           STACK_TRACE;
        public UnityEngine.LogType   LOG_TYPE;
    }
}
