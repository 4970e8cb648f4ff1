/// <summary>
/// Queue slots are 1–9, so no place is 0; Hand is 10, and paper and overlay places are 11–16.
/// </summary>
public enum TaskLocation
{
	Queue1 = 1,
	Queue2 = 2,
	Queue3 = 3,
	Queue4 = 4,
	Queue5 = 5,
	Queue6 = 6,
	Queue7 = 7,
	Queue8 = 8,
	Queue9 = 9,
	Hand = 10,
	PaperPreview = 11,
	PaperDelegate,
	PaperFull,
	PaperAnnouncement,
	CurrentTaskOverlay,
	CurrentTaskOverlayDelegate
}
