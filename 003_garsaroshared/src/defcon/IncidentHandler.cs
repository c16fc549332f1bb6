/*
 * Incident handler contract. IsResolved takes the incident, user and detector with an ask range,
 * cooldown and warm-up minutes, language and connection timeout. The other members cancel, log
 * with optional language key, and drop pending messages.
 */
using garsaro.shared.Tools;
using garsaro.shared.GateModel;

namespace garsaro.shared.defcon
{
    public interface IncidentHandler {
        bool IsResolved (DefconIncident incident, User user, Detector detector, double askfrom, double askto, int messages_cooldown_minutes,
            int warmup_minutes, string language, int device_connection_timeout);
        void Cancel (DefconIncident incident);
        void LogSafe (DefconIncident incident, DefconStatus status, string commentLangKey = "", string comment = "");
        void LogSafe (DefconIncident incident, string commentLangKey = "", string comment = "");
        void CancelPendingMessages ();

        string InternalGetLangKey();
    }
}
