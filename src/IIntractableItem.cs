/// <summary>
/// Something in the world the player can use with the Interact button, once it has registered
/// itself with PlayerController.RegisterInteractionTarget.
/// </summary>
public interface IIntractableItem
{
    void Interact();
}
