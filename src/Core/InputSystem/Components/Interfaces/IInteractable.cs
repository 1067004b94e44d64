namespace ValroBex.Core.InputSystem.Components.Interfaces
{
    /// <summary>
    /// Makes an object clickable by setting the object's focus flag and injecting information about the intended actions into the event bubbling process
    /// </summary>
    public interface IInteractable
    {
        /// <summary>
        /// Marks whether an interactable object is currently in a state of being able to accept input and to let the input continue propagation through the layers
        /// </summary>
        bool IsInteractable { get; set; }
    }
}
