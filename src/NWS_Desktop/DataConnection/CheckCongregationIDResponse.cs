/*
 * Plain data holder for a nullable result flag, an error message and an optional status code.
 */
namespace NWS_Desktop.DataConnection
{
    internal class CheckCongregationIDResponse
    {
        public CheckCongregationIDResponse()
        {
        }

        /// <summary>
        /// Nullable, so an unset result stays null rather than reading as false.
        /// </summary>
        public bool? result { get; set; }
        public string errorMessage { get; set; }
        public int? errorStatusCode { get; set; }
    }
}
