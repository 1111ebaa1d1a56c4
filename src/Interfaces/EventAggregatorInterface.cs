/*
 * Declares Prism event-aggregator events with no members of their own, told apart by class name
 * and by payload type: int, string or Subscription.
 */
using Prism.Events;
using CaltaNia.Models;

namespace CaltaNia.Interfaces
{
    public class IContentViewPresenter : PubSubEvent<int>
    {
    }

    public class ISelectedGasStation : PubSubEvent<string>
    {
    }
    public class IUpdateClientInfo : PubSubEvent<int>
    {

    }
    public class IUpdateSubscription : PubSubEvent<Subscription>
    {
    }

    public class IBrightnessEvent : PubSubEvent<int>
    {
    }

}
