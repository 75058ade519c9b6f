using System;
using java.io;

namespace bririlin.unity.io
{
	// Told when a record could not be written; true when it freed room and the write may go on.
	public interface RecordStoreListener
	{
		bool OnWriteRecordError(DataOutputStream dos, Exception err);
	}
}
