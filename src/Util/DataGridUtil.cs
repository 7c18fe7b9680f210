/*
 * Extension methods for a WPF DataGrid that find the row being edited and paste tab-separated
 * clipboard text into the grid starting at its current cell. PasteFromClipboard commits any
 * pending edit, refuses to paste while a row still reports editing, then walks the pasted lines
 * and cells across rows and display columns. For a bound column it writes the text into the item's
 * property through reflection and falls back to a caller callback when that fails; unbound columns
 * go to a second callback. Cells that cannot be set are logged and skipped.
 */
using Aurora.Api;
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace AuroraUIComponent.Util
{
    public static class DataGridUtil
    {
        /// <summary>
        /// Logger for paste failures, created under the name "DataGridEx".
        /// </summary>
        private static readonly Logger LOG = new Logger("DataGridEx");

        /// <summary>
        /// ContainerFromIndex returns null for an item that has no generated container, which
        /// happens for rows virtualized out of view; callers check for null.
        /// </summary>
        public static TContainer GetContainerFromIndex<TContainer>(this ItemsControl itemsControl, int index) where TContainer : DependencyObject
        {
            return (TContainer)itemsControl.ItemContainerGenerator.ContainerFromIndex(index);
        }

        /// <summary>
        /// Returns the row container in edit mode, or null when none is found among rows that have
        /// containers.
        /// </summary>
        public static DataGridRow GetEditingRow(this DataGrid dataGrid)
        {
            int currentIndex = dataGrid.SelectedIndex;

            // 현재 접근한 index에서 editMode인지 확인
            if (currentIndex >= 0)
            {
                // The selected row is checked first because it is the one most likely to be
                // editing.
                DataGridRow tstRow = dataGrid.GetContainerFromIndex<DataGridRow>(currentIndex);

                if (tstRow != null && tstRow.IsEditing)
                {
                    return tstRow;
                }
            }


            // Every other index is scanned, skipping the one already checked above.
            for (int i = 0; i < dataGrid.Items.Count; i++)
            {
                if (i == currentIndex)
                {
                    continue;
                }

                DataGridRow tstRow = dataGrid.GetContainerFromIndex<DataGridRow>(i);

                // Rows without a generated container cannot report IsEditing and are skipped.
                if (tstRow == null)
                {
                    continue;
                }

                if (tstRow.IsEditing)
                {
                    return tstRow;
                }
            }

            return null;
        }

        /// <summary>
        /// 데이터그리드에 클립보드에서 값 붙여넣기
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="convertNoBindableColumn"></param>
        /// <param name="propertyParseValueCallback"></param>
        /// <returns></returns>
        public static bool PasteFromClipboard(this DataGrid grid, Func<object, object, string, bool> convertNoBindableColumn = null, Func<object, PropertyPath, string, bool> propertyParseValueCallback = null)
        {
            // Returns true only if at least one cell value was set; returns false for an empty
            // grid, no clipboard text, a row still editing after CommitEdit, or no current cell.
            if (grid.Items.Count <= 0)
            {
                return false;
            }

            // Only the text format of the clipboard is read.
            DataObject insertData = (DataObject)System.Windows.Clipboard.GetDataObject();

            object clipboardData = insertData.GetData(DataFormats.Text);

            if (clipboardData == null)
            {
                return false;
            }

            // Grid가 편집 모드가 설정됐다면 커밋해준다.
            grid.CommitEdit();

            // 현재 편집중이라면, 테스트
            DataGridRow editRow = GetEditingRow(grid);
            // If a row is still editing after CommitEdit, for example because validation kept it
            // open, nothing is pasted.
            if (editRow != null)
            {
                return false;
            }

            if (grid.CurrentCell.Column == null)
            {
                return false;
            }

            // CurrentCellIndex
            int columnIndex = grid.CurrentCell.Column.DisplayIndex;
            // IndexOf gives -1 when the current cell's item is not in Items, which the next check
            // turns into false.
            int rowIndex = grid.Items.IndexOf(grid.CurrentCell.Item);

            if (rowIndex < 0)
            {
                return false;
            }

            // 붙여넣기 할 선택 행, 열 정보 가져오기
            string[] lineArr = Regex.Split(clipboardData.ToString().TrimEnd("\r\n".ToCharArray()), "\r\n");

            // Trailing CR and LF characters are trimmed before splitting, so "1\t2\r\n3\t4\r\n"
            // gives two lines, with no empty third line.
            int startRowIndex = rowIndex;
            // Rows past the end of the grid are dropped: with 10 items, a start of 8 and 5 lines,
            // the end is 10 and only 2 lines are pasted.
            int endRowIndex = grid.Items.Count > startRowIndex + lineArr.Count() ? startRowIndex + lineArr.Count() : grid.Items.Count;

            // 붙여넣기 작업
            bool bPasted = false;
            for (int i = startRowIndex; i < endRowIndex; i++)
            {
                object gridItem = grid.Items[i];
                // Cells within a line are separated by tabs.
                string[] cellArray = lineArr[i - startRowIndex].Split('\t');

                for (int j = 0; j < cellArray.Count(); j++)
                {
                    // Cells past the last column are dropped for this line, and pasting moves on
                    // to the next row.
                    if (grid.Columns.Count <= columnIndex + j)
                    {
                        break;
                    }

                    // 같은 열 개수가 있는 경우에 ','로 붙여넣기 하는 경우에서 빈 열값이 '' 인 string이 들어와 임의로 차단하는 부분을 넣는다.
                    if (string.IsNullOrEmpty(cellArray[j]))
                    {
                        // An empty cell leaves the item's current value as it is.
                        continue;
                    }

                    int index = columnIndex + j;
                    // index counts display positions, which differ from the collection order once
                    // the user has dragged columns.
                    DataGridColumn dataGridColumn = grid.ColumnFromDisplayIndex(index);

                    if (dataGridColumn is DataGridBoundColumn)
                    {
                        Binding bind = (System.Windows.Data.Binding)((DataGridBoundColumn)dataGridColumn).Binding;
                        // The binding's path text is used as a property name on the row item, and
                        // the reflection setter is tried first.
                        bool bChangedProperty = SetPropertyValue(gridItem, bind.Path, cellArray[j]);

                        if (!bChangedProperty)
                        {
                            if (propertyParseValueCallback != null)
                            {
                                // The callback gets the item, the binding path and the cell text,
                                // and returns whether it set the value.
                                bChangedProperty = propertyParseValueCallback(gridItem, bind.Path, cellArray[j]);

                                if (bChangedProperty)
                                {
                                    bPasted = true;
                                    continue;
                                }
                            }

                            LOG.FuncE($"Can't parse property {dataGridColumn.Header}", "PasteFromClipboard");
                            continue;
                        }

                        bPasted = true;
                        continue;
                    }
                    else if (convertNoBindableColumn != null)
                    {
                        // Columns without a binding, such as template columns, go to this callback
                        // with the column header, the item and the text.
                        if (convertNoBindableColumn(dataGridColumn.Header, gridItem, cellArray[j]))
                        {
                            bPasted = true;
                        }

                        continue;
                    }

                    LOG.FuncE($"Can't parse column header {dataGridColumn.Header}", "PasteFromClipboard");
                }
            }

            // True when at least one cell was set, even if others failed.
            return bPasted;
        }

        /// <summary>
        /// reflection으로 object의 Property원하는 데이터 untransformed로 수정하기
        /// </summary>
        /// <param name="item"></param>
        /// <param name="path"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static bool SetPropertyValue(object item, PropertyPath path, string value)
        {
            // Sets the public instance property whose name equals the path text, for double, int,
            // string and bool properties only; returns false for any other type, a name that
            // matches no property, or text that does not parse.
            Type itemType = item.GetType();
            PropertyInfo[] propertyInfos = itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                // The name must match exactly, so a nested path such as "A.B" matches no property
                // and returns false.
                if (propertyInfo.Name == path.Path)
                {
                    if (propertyInfo.PropertyType == typeof(double))
                    {
                        double newDouble;
                        // Parsing uses the current culture's number format.
                        if (Double.TryParse(value, out newDouble) == false)
                            return false;

                        propertyInfo.SetValue(item, newDouble);
                        return true;
                    }
                    else if (propertyInfo.PropertyType == typeof(int))
                    {
                        double forCovertNewInt;
                        if (Double.TryParse(value, out forCovertNewInt) == false)
                            return false;

                        // The text is parsed as double and rounded to even: "2.5" becomes 2 and
                        // "3.5" becomes 4. A value outside the int range, or NaN, returns false.
                        if (double.IsNaN(forCovertNewInt) || Math.Round(forCovertNewInt) < int.MinValue || Math.Round(forCovertNewInt) > int.MaxValue)
                            return false;
                        int convertNewInt = Convert.ToInt32(forCovertNewInt);
                        propertyInfo.SetValue(item, convertNewInt);
                        return true;
                    }
                    else if (propertyInfo.PropertyType == typeof(string))
                    {
                        propertyInfo.SetValue(item, value);
                        return true;
                    }
                    else if (propertyInfo.PropertyType == typeof(bool))
                    {
                        bool newBool;
                        // bool.TryParse accepts "true" or "false" in any letter case but not "1"
                        // or "0".
                        if (bool.TryParse(value, out newBool) == false)
                            return false;

                        propertyInfo.SetValue(item, newBool);
                        return true;
                    }
                }
            }

            // No property with a matching name, or none of the four handled types, leaves the item
            // unchanged.
            return false;
        }
    }
}
