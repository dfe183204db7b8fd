/*
 * Records one fault action result code with its retry count.
 */
namespace Models.WarehouseIntegration
{
    public class FaultResultDTO
    {
        public FaultActionResultCode Result { get; set; }
        public int NumberOfRetry { get; set; }
    }
}
