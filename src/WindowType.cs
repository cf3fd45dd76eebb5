public enum WindowType
{
    Menu,
    Crew,
    Squad,
    Slots
}
