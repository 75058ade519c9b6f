/// <summary>
/// Event types with explicit numbering: player log is 1, world log follows as 2.
/// </summary>
public enum EN_PlayerGetGameEvent_Type
{
	EventPlayerLog = 1,
	EventWorldLog
}
