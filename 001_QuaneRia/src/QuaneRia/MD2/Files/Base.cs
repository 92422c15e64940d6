using QuaneRia.OTS;

namespace QuaneRia.MD2.Files
{
	class Base
	{
        protected Database transportDb;

		protected byte[] getByteArr(Message msg, Record record)
		{
            RecordValue recordValue = msg[record];
            // A missing record, or a record that is not an array delta, gives null, the same as
            // empty data.
            if (recordValue == null || !recordValue.IsArrayDelta) return null;

			// the receiver can't receive a 0 len data block. so the 0 len file
			// is transfered as null.
            byte[] bytes = recordValue.Value.ArrayDelta.Value.ArrI8AsU8;
            if(bytes.Length == 0) return null;

            return bytes;
        }
    }
}
