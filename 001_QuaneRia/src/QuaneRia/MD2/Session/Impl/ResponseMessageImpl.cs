/*
 * Holds a response that is either a received OTS message or an error message. Each constructor
 * sets only its own field, so the getter for the other field returns null.
 */
namespace QuaneRia.MD2.Session.Impl
{
    internal class ResponseMessageImpl : ResponseMessage
    {
        private QuaneRia.OTS.Message msg;
        private ErrorMessage errorMessage;

        internal ResponseMessageImpl(OTS.Message msg)
        {
            this.msg = msg;
        }
        internal ResponseMessageImpl(ErrorMessage errorMessage)
        {
            
            this.errorMessage = errorMessage;
        }

        public OTS.Message GetMsg()
        {
            return msg;
        }
        public ErrorMessage GetErrorMessage()
        {
            return errorMessage;
        }
    }
}
