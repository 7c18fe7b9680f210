// Stand-in for PropertyTools and PropertyTools.Wpf (not served here): the display-name attribute, and a plain
// property grid that shows each public property of the selected object under its display name, with a check
// box for a bool, a grid for a list and a text box for anything else, all bound two-way.
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PropertyTools.DataAnnotations
{
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Class)]
    public class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public DisplayNameAttribute(string displayName) : base(displayName)
        {
        }
    }
}

namespace PropertyTools.Wpf
{
    public class PropertyGrid : ItemsControl
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid),
                new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).BuildRows(e.NewValue)));

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        private void BuildRows(object selected)
        {
            Items.Clear();
            if (selected == null) return;
            // Every public non-indexed property gets one flat row here, while the library's grid
            // also sorts properties into categories and tabs.
            foreach (PropertyInfo property in selected.GetType().GetProperties().Where(x => x.GetIndexParameters().Length == 0))
            {
                var binding = new Binding(property.Name) { Source = selected, Mode = property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay };
                FrameworkElement editor;
                if (property.PropertyType == typeof(bool))
                {
                    editor = new CheckBox { IsEnabled = property.CanWrite };
                    editor.SetBinding(CheckBox.IsCheckedProperty, binding);
                }
                else if (typeof(IEnumerable).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(string))
                {
                    editor = new DataGrid { AutoGenerateColumns = true };
                    editor.SetBinding(ItemsControl.ItemsSourceProperty, binding);
                }
                else
                {
                    editor = new TextBox { IsReadOnly = !property.CanWrite };
                    editor.SetBinding(TextBox.TextProperty, binding);
                }
                var name = property.GetCustomAttribute<System.ComponentModel.DisplayNameAttribute>()?.DisplayName ?? property.Name;
                var row = new DockPanel { Margin = new Thickness(2) };
                var label = new TextBlock { Text = name, Width = 160, VerticalAlignment = VerticalAlignment.Center };
                DockPanel.SetDock(label, Dock.Left);
                row.Children.Add(label);
                row.Children.Add(editor);
                Items.Add(row);
            }
        }
    }
}
