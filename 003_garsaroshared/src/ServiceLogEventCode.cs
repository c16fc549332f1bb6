/*
 * Service log event codes; values 1, 2 and 20 are explicit and not consecutive.
 */
namespace garsaro.shared
{
    public enum ServiceLogEventCode
    {
        Overdue = 1,
        Pending = 2,
        Completed = 20
    }
}
