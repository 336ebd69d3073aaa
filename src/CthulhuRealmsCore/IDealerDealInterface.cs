/*
 * Chainable deal builder: set the source, target, count or name, then call Deal; by default Deal
 * sends no move event.
 */
namespace CthulhuRealmsCore
{
    public interface IDealerDealInterface
    {
        IDealerDealInterface From(CardList source);
        IDealerDealInterface To(CardList target);
        IDealerDealInterface Cards(int count);
        IDealerDealInterface Named(CardName name);
        IDealer Deal(bool sendMoveEvent = false);
    }

}
