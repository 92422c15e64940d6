namespace QuaneRia.MD2.Files
{
	/// <summary>
	/// Identifies a file being received.
	/// </summary>
	internal interface IFileReceivingToken
	{
		/// <summary>
		/// get the full path the file is written to.
		/// </summary>
		/// <returns>full path of the file</returns>
		string fullPath();
	}
}
