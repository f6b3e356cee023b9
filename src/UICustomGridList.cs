/// <summary>
/// The rewards grid of a store row.
/// </summary>
public class UICustomGridList : UIGrid
{
}
