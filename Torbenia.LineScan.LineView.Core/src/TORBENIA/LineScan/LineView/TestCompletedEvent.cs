/*
 * Prism event-aggregator event that carries a single string payload to its subscribers.
 */
using Prism.Events;

namespace Torbenia.LineScan.LineView
{
    public class TestCompletedEvent : PubSubEvent<string>
    {
    }
}
