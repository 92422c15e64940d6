namespace QuaneRia.MD2.Files
{
	/// <summary>
	/// Call back for the progress of a file being sent.
	/// </summary>
	internal interface IFileSendingProgressListener
	{
		/// <summary>
		/// called when a chunk of the file has been sent.
		/// </summary>
		/// <param name="chunkSent">number of the sent chunk</param>
		/// <param name="chunkSize">size of the sent chunk</param>
		void chunkSent(int chunkSent, int chunkSize);

		/// <summary>
		/// called when the whole file has been sent.
		/// </summary>
		void fileSent();

		/// <summary>
		/// called when sending the file failed.
		/// </summary>
		/// <param name="msg">error description</param>
		void error(string msg);
	}
}
