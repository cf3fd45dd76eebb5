/// <summary>
/// Names each main-screen window; each name is also its prefab's file name.
/// </summary>
public enum WindowType
{
    Menu,
    Slots
}
