/*
 * Defines two reason code strings for shared use by the connector.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core
{
    public class ReasonCodes
    {
        public const string ReasonCodeSuccess = "100";
        public const string ReasonCodeDeclinedInvalidData = "102";
    }
}
