/*
 * A FeedAdapter subclass that adds no members beyond a parameterless constructor.
 */
namespace QuaneRia.OTS
{
    class PublishingFeedAdapter : FeedAdapter
    {
        public PublishingFeedAdapter()
            : base()
        {
        }
    }
}
