/// <summary>
/// Item element.
/// </summary>
public class ItemElement : EntityElement
{
    /// <summary>
    /// Behavior comes entirely from EntityElement.
    /// </summary>
    public ItemElement()
    {
    }
}
