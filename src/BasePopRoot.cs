/// <summary>
/// A root that pops up over the others.
/// </summary>
public class BasePopRoot : BaseRoot {
}
