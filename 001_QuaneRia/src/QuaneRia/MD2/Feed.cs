using System;


namespace QuaneRia.MD2
{
    /**
    * A general Feed class, which will be a base for subscription and query
    * feeds
    * @see QuaneRia.Feeds.SubscriptionFeed
    * @see QuaneRia.QueryFeed
    */
    class Feed : QuaneRia.OTS.MHObject
    {
        public Feed() { }

         /// <summary>
         /// The handle is wrapped and its native reference count is raised, so this wrapper holds
         /// its own reference.
         /// </summary>
         internal Feed(IntPtr handle) : base(handle, true)
         {
             AddRef();
         }
        /**
        * An object user tag to simplify passing the "context" into the
        * callbacks.
        * @param value a user tag object
        */
        public object UserTag
        {
            get
            {
                return UserTagImpl.Get(this);
            }
            // Assigning null removes the tag entry rather than storing null.
            set
            {
                if (value == null)
                {
                    UserTagImpl.Remove(this);
                }
                else
                {
                    UserTagImpl.Add(this, value);
                }
            }
        }
    }
}
