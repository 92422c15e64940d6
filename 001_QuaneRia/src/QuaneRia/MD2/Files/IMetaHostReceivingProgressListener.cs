namespace QuaneRia.MD2.Files
{
	/// <summary>
	/// Host side call back for meta data received from a client.
	/// </summary>
	internal interface IMetaHostReceivingProgressListener
	{
		/// <summary>
		/// called when meta data has arrived from a client.
		/// </summary>
		/// <param name="client">the client that sent the meta data</param>
		/// <param name="meta">the received meta data</param>
		/// <returns>the meta data response</returns>
		byte[] metaAvailable(QuaneRia.MD2.Transport.ClientId client, byte[] meta);
	}
}
