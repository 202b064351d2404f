// Stand-in for the LGSDK publisher SDK's payment namespace (not that SDK): the game only names the
// namespace; there is no payment.
namespace ByteDance.Union.LGSDKPayment
{
    internal static class NoPayment { }
}
