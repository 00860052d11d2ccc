/// <summary>
/// None is first, so it is the default value of a Swipe field.
/// </summary>
public enum Swipe { None, Up, Down, Left, Right }
