namespace QuaneRia.MD2.Files
{
	/// <summary>
	/// Call back for sent meta data.
	/// </summary>
	internal interface IMetaSendingProgressListener
	{
		/// <summary>
		/// called when the meta data has been sent and answered.
		/// </summary>
		/// <param name="metaResponse">the meta data response</param>
		void metaSent(byte[] metaResponse);
	}
}
