namespace QuaneRia.MD2.Session.Impl {
    /// <summary>
    /// A mutable holder that lets the sync response callback pass its result back to the waiting
    /// thread.
    /// </summary>
    internal class MessageWraperImpl {
        internal ResponseMessage GetResponseMessage() {
                return responseMessage;
        }

        internal void SetResponseMessage(ResponseMessage responseMessage) {
                this.responseMessage = responseMessage;
        }

        private ResponseMessage responseMessage;
    }
}
