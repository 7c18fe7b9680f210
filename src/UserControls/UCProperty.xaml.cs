/*
 * Exposes dependency properties that the control's XAML can bind to: an arbitrary object, a title,
 * a grid font size, a save command and a HideSave flag. Only HideSave and Title have change
 * handlers in code: HideSave toggles ButtonSave's visibility directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// UCPropertyView.xaml 的互動邏輯
    /// </summary>
    public partial class UCProperty : UserControl
    {


        /// <summary>
        /// Registered without metadata, so it defaults to null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            "SelectedObject", typeof(Object), typeof(UCProperty));
        public Object SelectedObject
        {
            get { return (Object)GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(UCProperty), new PropertyMetadata(string.Empty, OnTitleChange));

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }

        static void OnTitleChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCProperty;
            uc.Title = (string)e.NewValue;
        }

        /// <summary>
        /// Defaults to false, so the save button shows until HideSave is set.
        /// </summary>
        public static readonly DependencyProperty HideSaveProperty = DependencyProperty.Register("HideSave", typeof(bool), typeof(UCProperty), new PropertyMetadata(false, OnHideSave));

        public bool HideSave { get { return (bool)GetValue(HideSaveProperty); } set { SetValue(HideSaveProperty, value); } }

        static void OnHideSave(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCProperty;
            // Hidden rather than Collapsed, so the button's space in the layout is kept.
            uc.ButtonSave.Visibility = ((bool)e.NewValue) ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Defaults to 14 when nothing is bound.
        /// </summary>
        public static readonly DependencyProperty GridFontSizeProperty = DependencyProperty.Register("GridFontSize", typeof(int), typeof(UCProperty), new UIPropertyMetadata(14));

        public int GridFontSize { get { return (int)GetValue(GridFontSizeProperty); } set { SetValue(GridFontSizeProperty, value); } }

        /// <summary>
        /// Has no default command; the save action is whatever ICommand the host supplies.
        /// </summary>
        public static readonly DependencyProperty CMD_SaveProperty = DependencyProperty.Register("CMD_Save", typeof(ICommand), typeof(UCProperty), new UIPropertyMetadata());

        public ICommand CMD_Save
        {
            get { return (ICommand)GetValue(CMD_SaveProperty); }
            set { SetValue(CMD_SaveProperty, value); }
        }

        public UCProperty()
        {
            InitializeComponent();
        }
    }
}
