namespace AuroraUIComponent.Views
{
    /// <summary>
    /// A caller's view model that shows the data chosen in a library view, such as the TactTimeView row selected.
    /// </summary>
    public interface IUser<T>
    {
        void UpdateData(T data);
    }
}
