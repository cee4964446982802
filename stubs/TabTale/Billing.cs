// Stand-in for the publishing SDK (TabTale): the billing service.
namespace TabTale
{
    public interface IBillingService
    {
    }

    /// <summary>
    /// Answers unpaid: nothing is ever bought. The game calls none of its members.
    /// </summary>
    public class BillingService : IBillingService
    {
    }
}
