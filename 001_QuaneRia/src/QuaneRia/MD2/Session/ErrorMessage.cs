using System;

namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// pojo objects which will be used as a response if any error occurs in
	/// client-host communication.
	/// </summary>
    internal interface ErrorMessage 
    {
		/// <summary>
		/// get the session error code
		/// </summary>
		/// <returns>error code</returns>
        SessionError GetError();

		/// <summary>
		/// get the error message as a string
		/// </summary>
		/// <returns>error message</returns>
        String GetErrorMessageString();
    }
}
