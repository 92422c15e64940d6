namespace QuaneRia.MD2.Files
{
	/// <summary>
	/// Call back for the progress of a file being received.
	/// </summary>
	internal interface IFileReceivingProgressListener
	{
		/// <summary>
		/// called when a file is offered for receiving.
		/// </summary>
		/// <param name="fileName">name of the offered file</param>
		/// <param name="meta">meta data sent along with the file</param>
		/// <returns>token identifying the receiving of the file</returns>
		IFileReceivingToken fileAvailable(string fileName, byte[] meta);

		/// <summary>
		/// called when a chunk of the file has been received.
		/// </summary>
		/// <param name="token">token identifying the receiving of the file</param>
		/// <param name="chunkNum">number of the received chunk</param>
		/// <param name="chunkSize">size of the received chunk</param>
		void chunkReceived(IFileReceivingToken token, int chunkNum, int chunkSize);

		/// <summary>
		/// called when the whole file has been received.
		/// </summary>
		/// <param name="token">token identifying the receiving of the file</param>
		void fileReceived(IFileReceivingToken token);
	}
}
