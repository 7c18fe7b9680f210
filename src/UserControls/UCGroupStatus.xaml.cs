/*
 * Turns a flat list of status items into a row of header buttons above them. Each run of
 * consecutive items that share a GroupName becomes one button, and its grid column is weighted by
 * the length of the run. Replacing the collection, or adding, removing or moving items in a
 * collection assigned through the property setter, calls UpdateTitles. UpdateTitles rebuilds
 * Titles, TitleButtonList and the gridTitle columns from scratch. ButtonEventHandler becomes every
 * header button's Command, with the group name as parameter, and changing it rewires the existing
 * buttons without a rebuild. A converter maps the integers 0 to 2 to three configured brushes.
 */
using Aurora;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Data;
using MahApps.Metro.IconPacks;
using Button = System.Windows.Controls.Button;
using Grid = System.Windows.Controls.Grid;
using System.Linq.Expressions;

namespace AuroraUIComponent.UserControls
{
    public partial class UCGroupStatus
    {
        /// <summary>
        /// Assigning a different collection instance runs OnStatusChanged, which rebuilds the
        /// headers.
        /// </summary>
        public static readonly DependencyProperty StatusListProperty =
            DependencyProperty.Register("StatusList", typeof(ObservableCollection<StatusItem>), typeof(UCGroupStatus),
            new PropertyMetadata(default(ObservableCollection<StatusItem>), OnStatusChanged));

        /// <summary>
        /// Holds one entry per run of equal GroupName values, and it is refilled on every
        /// UpdateTitles call.
        /// </summary>
        ObservableCollection<GroupTitle> Titles = new ObservableCollection<GroupTitle>();

        /// <summary>
        /// Holds the header buttons in column order, so OnButtonEventHandlerChanged can reach them;
        /// each rebuild clears it and refills it.
        /// </summary>
        public List<Button> TitleButtonList = new List<Button>();

        /// <summary>
        /// Changing the command runs OnButtonEventHandlerChanged, which pushes the new command into
        /// the buttons that already exist.
        /// </summary>
        public static readonly DependencyProperty ButtonEventHandlerProperty =
            DependencyProperty.Register("ButtonEventHandler", typeof(ICommand), typeof(UCGroupStatus), new PropertyMetadata(default(ICommand), OnButtonEventHandlerChanged));

        public UCGroupStatus()
        {
            InitializeComponent();
        }

        static void OnStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGroupStatus;
            uc.UpdateTitles();
        }

        public ObservableCollection<StatusItem> StatusList
        {
            get
            {
                // The getter never returns null: when it first sees null it stores an empty
                // collection, and that store also goes through OnStatusChanged.
                if (GetValue(StatusListProperty) == null)
                {
                    this.SetValue(StatusListProperty, new ObservableCollection<StatusItem>());
                }
                return (ObservableCollection<StatusItem>)GetValue(StatusListProperty);
            }
            set
            {
                // The previous collection is let go, and one assigned again is not subscribed twice.
                if (GetValue(StatusListProperty) is ObservableCollection<StatusItem> oldList)
                    oldList.CollectionChanged -= StatusList_CollectionChanged;
                // SetValue already calls UpdateTitles through OnStatusChanged when the instance
                // changes, so the direct call below also covers assigning the same instance again.
                this.SetValue(StatusListProperty, value);
                UpdateTitles();
                // Only collections assigned here are watched for item changes, so later adds and
                // removes keep the headers current.
                StatusList.CollectionChanged += StatusList_CollectionChanged;
            }
        }

        private void StatusList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateTitles();
        }

        static void OnButtonEventHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGroupStatus;
            if (uc != null)
                uc.TitleButtonList.ForEach(x => 
                {
                    // A null command leaves each button disabled instead of clickable with no
                    // effect.
                    x.Command = uc.ButtonEventHandler;
                    x.IsEnabled = uc.ButtonEventHandler != null;
                });

        }

        public ICommand ButtonEventHandler
        {
            get { return (ICommand)GetValue(ButtonEventHandlerProperty); }
            set { SetValue(ButtonEventHandlerProperty, value); }
        }

        /// <summary>
        /// Groups are formed from adjacent items only. For example, GroupNames A, A, B, A give
        /// three headers: A with 2 columns, B with 1 and A with 1. Their star widths are 2*, 1* and
        /// 1*.
        /// </summary>
        public void UpdateTitles()
        {
            Titles.Clear();
            TitleButtonList.Clear();

            string oldTitle = null;
            int columns = 0;

            // If every item's GroupName is null or empty, the header row is collapsed and the old
            // Titles and buttons stay cleared.
            if (StatusList == null || StatusList.Count == 0 || !StatusList.Any(x => !string.IsNullOrEmpty(x.GroupName)))
            {
                gridTitle.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                gridTitle.Visibility = Visibility.Visible;

                for (int i = 0; i < StatusList?.Count; i++)
                {
                    // The first item opens the first header; a null GroupName is a group like any other.
                    if (i == 0)
                    {
                        oldTitle = StatusList[i].GroupName;
                        columns = 1;
                        Titles.Add(new GroupTitle(StatusList[i].GroupName, columns));
                        continue;
                    }

                    // A change of name starts a new header, even when the same name already
                    // appeared earlier in the list.
                    if (StatusList[i].GroupName != oldTitle)
                    {
                        oldTitle = StatusList[i].GroupName;
                        columns = 1;
                        Titles.Add(new GroupTitle(StatusList[i].GroupName, columns));
                    }
                    else
                    {
                        columns += 1;
                        // The last title is always the one opened for the current run, because a
                        // title is added before any run is extended.
                        Titles.LastOrDefault().Columns = columns;
                    }


                }
                // The old columns and buttons are removed first; otherwise the new headers would
                // stack onto the previous layout.
                gridTitle.ColumnDefinitions.Clear();
                gridTitle.Children.Clear();

                for (int i = 0; i < Titles.Count; i++)
                {
                    // A star width equal to the run length makes each header as wide as the items
                    // it covers, as long as the items below use one star each.
                    gridTitle.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = new GridLength(Titles[i].Columns, GridUnitType.Star)
                    });
                    // CommandParameter carries the group name, so one command can tell which
                    // header was clicked.
                    Button btn = new Button()
                    {
                        Content = Titles[i].Title,
                        Command = ButtonEventHandler,
                        CommandParameter = Titles[i].Title,
                        Style = (Style)FindResource("StButtonAccentGray"),
                        IsEnabled = ButtonEventHandler != null
                    };
                    TitleButtonList.Add(btn);

                    Border brd = new Border() { Child = btn };

                    Grid.SetColumn(brd, i);
                    gridTitle.Children.Add(brd);
                }
            }
        }
    }

    public class ThreeColorConverter : IValueConverter
    {
        public string Color0 { get; set; }
        public string Color1 { get; set; }
        public string Color2 { get; set; }

        /// <summary>
        /// The value must be a boxed int, because the cast below is an unboxing; other types throw.
        /// Colors 0 to 2 must be strings that ColorConverter can parse, and new brushes are built
        /// on every call.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //根据value的值返回对应的颜色
            SolidColorBrush[] brushes = new SolidColorBrush[3];
            brushes[0] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Color0));
            brushes[1] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Color1));
            brushes[2] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Color2));
            Color defaultc = (Color)ColorConverter.ConvertFromString("#000000");
            SolidColorBrush defaultBrush = new SolidColorBrush(defaultc);
            int id = (int)value;
            // Only 0, 1 and 2 pick a configured brush; any other number, such as -1 or 3, gives
            // black.
            if (id >= 0 && id < 3)
                return brushes[id];

            return defaultBrush;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter works one way only, so a two-way binding that writes back throws.
            throw new NotSupportedException();
        }
    }
}
