namespace bririlin.common.cfg
{
	// Called with the text when an input panel closes.
	public delegate void OnFinishMethod(string text);
}
