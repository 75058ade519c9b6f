namespace java.io
{
	// Named by RecordStoreListener.OnWriteRecordError only; nothing writes through one.
	public abstract class DataOutputStream : OutputStream
	{
	}
}
