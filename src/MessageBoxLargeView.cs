/// <summary>
/// Adds no members; it behaves as MessageBoxView under its own view type.
/// </summary>
public class MessageBoxLargeView : MessageBoxView
{
}
