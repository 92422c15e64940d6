using System;
using System.IO;
using log4net;


using QuaneRia.Utils;


namespace QuaneRia.MD2.Files
{
    /// <summary>
    /// Writes an incoming file chunk by chunk, accepting only the chunk that is next in sequence.
    /// </summary>
    class FileProgress
    {
        // The file we are currently processing.
        private IFileReceivingToken token;
        private int latestChunk;
        private ILog logger = Logger.GetLog();

        
        /**
        * Creates a new instance.
        * 
        * @param tokens
        */
        public FileProgress(IFileReceivingToken token) 
        {
            this.token = token;
        }

        /**
	 * new Chunk arrived for file.
	 * 
	 * @param chunk
	 *            the nr of the new chunk.
	 * @param data
	 *            the raw data of the chunk.
	 * @return returns the number of the chunk if the chunk has been processed. If an error
         * occurs -> negative number.
	 */
        public int newChunk(int chunkNum, byte[] data) 
        {
            if(data == null) {
                data = new byte[0];
            }
            //
            // The file we are going to work with.
            string file = token.fullPath();

            // Chunk 0 starts the transfer, so any leftover file is deleted before writing. A
            // repeated chunk 0, after the transfer has moved on, is rejected below instead.
            if(chunkNum == 0 && latestChunk == 0 && File.Exists(file)) 
            {
                File.Delete(file);
            }

            //
            // The file stream we use to write the file
            FileStream fout = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Write);
            // An out-of-order chunk is rejected with -(latestChunk + 1), which tells the sender
            // where to resume. For example, expecting 3 gives -4.
            if(chunkNum != latestChunk)
            {
                fout.Close();
                return latestChunk * -1 - 1;
            }
            try
            {
                long length = fout.Length;
                // Every chunk is appended at the current end of the file.
                fout.Seek(length, SeekOrigin.Begin);
                fout.Write(data, 0, data.Length);
            }
            catch (IOException e)
            {
                logger.Error("Write Error", e);
                // The chunk is not counted; the sender is asked to send it again.
                return latestChunk * -1 - 1;
            }
            finally
            {
                fout.Close();
            }
            // This returns the next expected chunk plus one. For example, after writing chunk 0 it
            // returns 2, so 0 can never mean a chunk.
            return (++latestChunk) + 1;
        }

        public IFileReceivingToken getToken()
        {
	        return token;
        }

        public String toString()
        {
	        return token.fullPath();
        }
    }
}
