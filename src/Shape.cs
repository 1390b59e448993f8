/// <summary>
/// Indexes Skin models and Trail colours; Road's gates never get STAR.
/// </summary>
public enum Shape {
    RECTANGLE,
    TRIANGLE,
    CIRCLE,
    STAR
}
