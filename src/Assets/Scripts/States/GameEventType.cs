/// <summary>
/// Kinds of scheduled game event; a vetoed bill's return uses TaskEvent.
/// </summary>
public enum GameEventType
{
	CongressInvitationEvent,
	CongressExpirationEvent,
	TaskEvent,
	WarEvent,
	AideEvent
}
