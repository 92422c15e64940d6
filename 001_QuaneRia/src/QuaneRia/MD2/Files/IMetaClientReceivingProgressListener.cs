namespace QuaneRia.MD2.Files
{
	/// <summary>
	/// Client side call back for received meta data.
	/// </summary>
	internal interface IMetaClientReceivingProgressListener
	{
		/// <summary>
		/// called when meta data has arrived.
		/// </summary>
		/// <param name="meta">the received meta data</param>
		/// <returns>the meta data response</returns>
		byte[] metaAvailable(byte[] meta);
	}
}
