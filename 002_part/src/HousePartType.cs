/// <summary>
/// The parts a house is built from, one menu and one saved part each. The names are what the
/// house data saves (HouseDataPart.PartTypes) and UiMyHouse.GetPartType reads back; NUM counts
/// them.
/// </summary>
public enum HousePartType
{
	Roof,
	Base,
	Door,
	Mailbox,
	Window,
	Fence,
	NUM
}
