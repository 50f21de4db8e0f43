/*
 * Log severities start at 1, so default(LogType) names no member.
 */
namespace SccmManager.Loader.Model.Setup
{
    public enum LogType
    {
		Info = 1,
		Warning = 2,
		Error = 3
	}
}
