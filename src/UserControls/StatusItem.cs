using Aurora.View;

namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// One cell of UCGroupStatus. Consecutive items with the same GroupName share one header button; a host shows
    /// its own status items through a DataTemplate for its subclass.
    /// </summary>
    public class StatusItem : NotifyPropertyChangedBase
    {
        private string _GroupName;
        public string GroupName { get => _GroupName; set => SetProperty(ref _GroupName, value); }
    }

    /// <summary>
    /// A header of UCGroupStatus: its title and how many status items it spans.
    /// </summary>
    public class GroupTitle
    {
        public string Title { get; set; }
        public int Columns { get; set; }

        public GroupTitle(string title, int columns)
        {
            Title = title;
            Columns = columns;
        }
    }
}
