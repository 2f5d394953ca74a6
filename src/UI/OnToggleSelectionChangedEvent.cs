namespace Gears.UI
{
    /// <summary>
    /// Represents an event handler for the toggle selection changed event.
    /// </summary>
    public delegate void OnToggleSelectionChangedEvent(XUiController sender, string selectedToggle);
}
