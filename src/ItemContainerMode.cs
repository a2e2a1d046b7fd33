/// <summary>
/// What the container screen moves: Take moves items from the container into the inventory,
/// Give moves them from the inventory into the container.
/// </summary>
public enum ItemContainerMode
{
    Take,
    Give
}
