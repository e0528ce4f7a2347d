/*
 * Wraps a WinForms ListView so callers work through plain indexes, strings, ints and colours
 * instead of the control's item, column and enum types. The constructor builds the control, gives
 * it empty large and small image lists, places it and adds it to the parent. It also hooks the
 * control's column-click and selection events and re-raises them as this class's ColumnClick and
 * SelectionChanged. Item, sub-item and column methods index straight into the control's
 * collections, with sub-item indexes shifted by one so that 0 means the first column after the
 * item text. The two sort methods reorder the items in place by moving ListViewItem objects, and
 * Dispose unhooks the handlers before disposing the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlTypes;

namespace ControlsExDevice
{
    /// <summary>
    /// Owns the ListView it creates and also hands it out through ControlRef, so changes made
    /// through that reference and through this wrapper act on the same control.
    /// </summary>
    public class Listview : IDisposable
    {
        ListView listv;
        /// <summary>
        /// Built once in the constructor and passed as the sender when ColumnClick fires, so a
        /// handler receives this two-element array, the wrapper and the event name, rather than the
        /// ListView or the wrapper alone.
        /// </summary>
        object[] ColumnClickEventObject;
        /// <summary>
        /// Same shape as ColumnClickEventObject, used as the sender of SelectionChanged.
        /// </summary>
        object[] SelectedIndexChangedEventObject;

        public event System.EventHandler ColumnClick;
        public event System.EventHandler SelectionChanged;

        /// <summary>
        /// Stays -1 until the first column click, then holds the zero-based index of the last
        /// header clicked, read through ColumnClicked.
        /// </summary>
        int columnclicked = -1; //used on columclick event

        /// <summary>
        /// The image lists are created here so the image count, size and add methods have a list to
        /// work on before the caller supplies one; the view starts as SmallIcon.
        /// </summary>
        public Listview(System.Windows.Forms.Control parent, int left, int top, int width, int height)
        {
            listv = new ListView();
            listv.LargeImageList = new ImageList();
            listv.SmallImageList = new ImageList();
            ColumnClickEventObject = new object[] { this, "ColumnClick" };
            SelectedIndexChangedEventObject = new object[] { this, "SelectionChanged" };
            listv.ColumnClick += new ColumnClickEventHandler(ColumnClickEvent);
            listv.SelectedIndexChanged += new EventHandler(SelectedIndexChangedEvent);
            listv.Top = top;
            listv.Left = left;
            listv.Width = width;
            listv.Height = height;
            listv.View = System.Windows.Forms.View.SmallIcon;
            parent.Controls.Add(listv);
        }

        /// <summary>
        /// Stores the column before raising ColumnClick, so a handler that reads ColumnClicked gets
        /// this click's column; the event args are passed as null.
        /// </summary>
        private void ColumnClickEvent(object sender, ColumnClickEventArgs e)
        {
            columnclicked = e.Column;
            if (ColumnClick != null)
            {
                ColumnClick(ColumnClickEventObject, null);
            }
        }

        /// <summary>
        /// Forwards every SelectedIndexChanged of the control with null args, so handlers read the
        /// selection through SelectedCount and SelectedItem.
        /// </summary>
        private void SelectedIndexChangedEvent(object sender, EventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(SelectedIndexChangedEventObject, null);
            }
        }

        public System.Drawing.Color BackColor
        {
            get
            {
                return listv.BackColor;
            }
            set
            {
                listv.BackColor = value;
            }
        }

        public bool CheckBoxes
        {
            get
            {
                return listv.CheckBoxes;
            }
            set
            {
                listv.CheckBoxes = value;
            }
        }

        public int ColumnCount
        {
            get
            {
                return listv.Columns.Count;
            }
        }

        public int ColumnClicked
        {
            get
            {
                return columnclicked;
            }
        }

        public ListView ControlRef
        {
            get
            {
                return listv;
            }
        }

        public bool Enabled
        {
            get
            {
                return listv.Enabled;
            }
            set
            {
                listv.Enabled = value;
            }
        }

        /// <summary>
        /// FontColor and ForeColor both read and write the same ForeColor of the control.
        /// </summary>
        public Color FontColor
        {
            get
            {
                return listv.ForeColor;
            }
            set
            {
                listv.ForeColor = value;
            }
        }

        /// <summary>
        /// The setter builds a new Font that keeps the current name and style and changes only the
        /// size.
        /// </summary>
        public Single FontSize
        {
            get
            {
                return listv.Font.Size;
            }
            set
            {
                listv.Font = new System.Drawing.Font(listv.Font.Name, value, listv.Font.Style);
            }
        }

        public System.Drawing.Color ForeColor
        {
            get
            {
                return listv.ForeColor;
            }
            set
            {
                listv.ForeColor = value;
            }
        }

        public bool FullRowSelect
        {
            get
            {
                return listv.FullRowSelect;
            }
            set
            {
                listv.FullRowSelect = value;
            }
        }

        public int Height
        {
            get
            {
                return listv.Height;
            }
            set
            {
                listv.Height = value;
            }
        }

        public int ItemCount
        {
            get
            {
                return listv.Items.Count;
            }
        }

        /// <summary>
        /// LargeImageCount and SmallImageCount read whichever list is current, including one
        /// assigned through the image list setters.
        /// </summary>
        public int LargeImageCount
        {
            get
            {
                return listv.LargeImageList.Images.Count;
            }
        }

        public ImageList LargeImageList
        {
            get
            {
                return listv.LargeImageList;
            }
            set
            {
                listv.LargeImageList = value;
            }
        }

        public int Left
        {
            get
            {
                return listv.Left;
            }
            set
            {
                listv.Left = value;
            }
        }

        public int SelectedCount
        {
            get
            {
                return listv.SelectedIndices.Count;
            }
        }

        public int SmallImageCount
        {
            get
            {
                return listv.SmallImageList.Images.Count;
            }
        }

        public int Top
        {
            get
            {
                return listv.Top;
            }
            set
            {
                listv.Top = value;
            }
        }

        public ImageList SmallImageList
        {
            get
            {
                return listv.SmallImageList;
            }
            set
            {
                listv.SmallImageList = value;
            }
        }

        /// <summary>
        /// Exposes the View enum as its int value, for example 0 LargeIcon, 1 Details, 2 SmallIcon,
        /// 3 List; the setter casts the int back and repaints the control.
        /// </summary>
        public int View
        {
            get
            {
                View v = listv.View;
                return (int)v;
            }
            set
            {
                listv.View = (View)value;
                listv.Refresh();
            }
        }

        public bool Visible
        {
            get
            {
                return listv.Visible;
            }
            set
            {
                listv.Visible = value;
            }
        }

        public int Width
        {
            get
            {
                return listv.Width;
            }
            set
            {
                listv.Width = value;
            }
        }

        /// <summary>
        /// ListView.Clear removes the columns as well as the items, so headers must be added again
        /// afterwards.
        /// </summary>
        public void Clear()
        {
            listv.Clear();
        }

        public void Focus()
        {
            listv.Focus();
        }

        /// <summary>
        /// Icon and Image only load a picture from a stream or file path and return it; nothing
        /// reaches an image list until it is passed to AddLargeIcon, AddSmallImage or a similar
        /// method.
        /// </summary>
        public System.Drawing.Icon Icon(Stream path)
        {
            System.Drawing.Icon icnIcon = new System.Drawing.Icon(path);
            return icnIcon;
        }

        public Bitmap Image(string path)
        {
            Bitmap bmpIMG = new Bitmap(path);
            return bmpIMG;
        }

        /// <summary>
        /// Sorts by item text in place with an insertion-style pass: a pair out of order makes the
        /// later item step back one place and the comparison repeat there, and once a pair is in
        /// order the scan jumps forward to seconditem, the first position not yet reached. ascii
        /// chooses string.Compare, which follows the current culture, over Double.Parse of each
        /// text; fewer than two items returns at once.
        /// </summary>
        public void SortItems(bool ascending, bool ascii)
        {
            if (listv.Items.Count < 2)
            {
                return;
            }
            listv.BeginUpdate(); //to speed = stop screen update for the time being
            Cursor oldcursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                ListViewItem tempitem;
                // firstitem is the later index of the pair being compared and seconditem the next
                // unseen index. Tracing b, c, a ascending: (b,c) is in order so firstitem becomes
                // 2; (c,a) moves a to index 1 giving b, a, c; (b,a) moves a to index 0 giving a,
                // b, c and firstitem is reset to 1; (a,b) is in order so firstitem jumps to 3 and
                // the loop ends.
                int firstitem = 1;
                int seconditem = 2;
                int comp = 0;
                bool check;
                // Read once; each move removes and reinserts one item, so the count stays the same
                // throughout the sort.
                int countitems = listv.Items.Count;
                do
                {
                    if (ascii)
                    {
                        comp = string.Compare(listv.Items[firstitem - 1].Text, listv.Items[firstitem].Text);
                        // Equal texts count as in order in either direction, so they are never
                        // swapped and keep their relative order.
                        check = ((comp <= 0 && ascending) || (comp >= 0 && !ascending));
                    }
                    else
                    {
                        // Every text compared must parse as a number in the current culture, or
                        // Double.Parse throws a FormatException and the items are left partly
                        // sorted.
                        check = ascending ? (Double.Parse(listv.Items[firstitem - 1].Text) <= Double.Parse(listv.Items[firstitem].Text)) : (Double.Parse(listv.Items[firstitem - 1].Text) >= Double.Parse(listv.Items[firstitem].Text));
                    }
                    if (check)
                    {
                        firstitem = seconditem;
                        seconditem++;
                    }
                    else
                    {
                        // The later item is taken out and put back one place earlier, so the
                        // items themselves change places and references held to them still point
                        // into the list.
                        tempitem = listv.Items[firstitem];
                        listv.Items.RemoveAt(firstitem);
                        listv.Items.Insert(firstitem - 1, tempitem);
                        firstitem--;
                        // After an item reaches the front there is no earlier neighbour, so
                        // comparison resumes with the first pair.
                        if (firstitem == 0)
                        {
                            firstitem = 1;
                        }
                    }
                } while (firstitem < countitems);
            }
            finally
            {
                // Runs even when a parse throws, so the wait cursor and the suspended drawing
                // never outlast the sort.
                Cursor.Current = oldcursor;
                listv.EndUpdate(); //complete the update and repaint the screen
            }
        }

        /// <summary>
        /// Same sort as SortItems, but each item is compared by the text of one sub-item instead of
        /// its own text.
        /// </summary>
        public void SortSubItems(int index, bool ascending, bool ascii)
        {
            if (listv.Items.Count < 2)
            {
                return;
            }
            listv.BeginUpdate(); //to speed = stop screen update for the time being
            // SubItems[0] is the item's own text, so the caller's 0 is moved to SubItems[1], the
            // first column after it; every item compared needs that many sub-items or the lookup
            // throws.
            index = index + 1;
            Cursor oldcursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                ListViewItem tempitem;
                int firstitem = 1;
                int seconditem = 2;
                int comp = 0;
                bool check;
                int countitems = listv.Items.Count;
                do
                {
                    if (ascii)
                    {
                        comp = string.Compare(listv.Items[firstitem - 1].SubItems[index].Text, listv.Items[firstitem].SubItems[index].Text);
                        check = ((comp <= 0 && ascending) || (comp >= 0 && !ascending));
                    }
                    else
                    {
                        check = ascending ? (Double.Parse(listv.Items[firstitem - 1].SubItems[index].Text) <= Double.Parse(listv.Items[firstitem].SubItems[index].Text)) : (Double.Parse(listv.Items[firstitem - 1].SubItems[index].Text) >= Double.Parse(listv.Items[firstitem].SubItems[index].Text));
                    }
                    if (check)
                    {
                        firstitem = seconditem;
                        seconditem++;
                    }
                    else
                    {
                        // Moves the whole item, sub-items included, so each row stays together
                        // while it changes place.
                        tempitem = listv.Items[firstitem];
                        listv.Items.RemoveAt(firstitem);
                        listv.Items.Insert(firstitem - 1, tempitem);
                        firstitem--;
                        if (firstitem == 0)
                        {
                            firstitem = 1;
                        }
                    }
                } while (firstitem < countitems);
            }
            finally
            {
                Cursor.Current = oldcursor;
                listv.EndUpdate(); //complete the update and repaint the screen
            }
        }

        public void AddItem(string item)
        {
            ListViewItem lvi = new ListViewItem(item);
            listv.Items.Add(lvi);
        }

        public void AddItemWithImage(string item, int image)
        {
            ListViewItem lvi = new ListViewItem(item);
            lvi.ImageIndex = image;
            listv.Items.Add(lvi);
        }

        /// <summary>
        /// Element 0 becomes the item text and later elements become sub-items, but only as many as
        /// there are columns after the first. With three columns and five strings, elements 1 and 2
        /// are added and 3 and 4 are dropped; with three columns and two strings only element 1 is
        /// added. With zero or one column only the text is kept, and an empty array throws on
        /// element 0.
        /// </summary>
        public void AddItemArray(string[] itemarray)
        {
            ListViewItem lvi = new ListViewItem(itemarray[0]);
            int counter = 1;
            while (counter <= listv.Columns.Count - 1)
            {
                if (counter <= itemarray.GetUpperBound(0))
                {
                    lvi.SubItems.Add(itemarray[counter]);
                }
                counter++;
            }
            listv.Items.Add(lvi);
        }

        /// <summary>
        /// Same column-limited filling as AddItemArray, with the image index set as well.
        /// </summary>
        public void AddItemArrayWithImage(string[] itemarray, int image)
        {
            ListViewItem lvi = new ListViewItem(itemarray[0]);
            lvi.ImageIndex = image;
            int counter = 1;
            while (counter <= listv.Columns.Count - 1)
            {
                if (counter <= itemarray.GetUpperBound(0))
                {
                    lvi.SubItems.Add(itemarray[counter]);
                }
                counter++;
            }
            listv.Items.Add(lvi);
        }

        /// <summary>
        /// Appends one sub-item to the item at index, without the column-count limit that
        /// AddItemArray applies.
        /// </summary>
        public void AddSubItem(int index, string item)
        {
            listv.Items[index].SubItems.Add(item);
        }

        /// <summary>
        /// Returns the first item whose text is exactly equal under ordinal string comparison, or
        /// -1 when none is.
        /// </summary>
        public int IndexOfItem(string item)
        {
            int index = 0;
            while (index < listv.Items.Count)
            {
                if (listv.Items[index].Text == item)
                {
                    return index;
                }
                else
                {
                    index++;
                }
            }
            return -1;
        }

        public bool GetItemCheck(int index)
        {
            ListViewItem lvi = listv.Items[index];
            return lvi.Checked;
        }

        public System.Drawing.Color GetItemBackColor(int index)
        {
            return listv.Items[index].BackColor;
        }

        public System.Drawing.Color GetItemForeColor(int index)
        {
            return listv.Items[index].ForeColor;
        }

        public int GetItemImageIndex(int Index)
        {
            return listv.Items[Index].ImageIndex;
        }

        public string GetItem(int index)
        {
            return listv.Items[index].Text;
        }

        public bool GetItemSelected(int index)
        {
            return listv.Items[index].Selected;
        }

        /// <summary>
        /// subindex counts from the first column after the item text, so 0 reads SubItems[1];
        /// SetSubItemText uses the same offset.
        /// </summary>
        public string GetSubItem(int index, int subindex)
        {
            return listv.Items[index].SubItems[subindex + 1].Text;
        }

        /// <summary>
        /// Leaves out the item's own text, which ListView keeps as SubItems[0], so an item with
        /// only text gives 0.
        /// </summary>
        public int GetSubItemCount(int index)
        {
            return listv.Items[index].SubItems.Count - 1;
        }

        /// <summary>
        /// index counts among the selected items only, and the result is that item's position in
        /// the whole list, so looping from 0 to SelectedCount - 1 visits every selected row.
        /// </summary>
        public int SelectedItem(int index)
        {
            return listv.SelectedIndices[index];
        }

        public void SetItemCheck(int Index, bool state)
        {
            listv.Items[Index].Checked = state;
        }

        public void SetItemBackColor(int Index, System.Drawing.Color color)
        {
            listv.Items[Index].BackColor = color;
        }

        public void SetItemForeColor(int Index, System.Drawing.Color color)
        {
            listv.Items[Index].ForeColor = color;
        }

        public void SetItemImageIndex(int Index, int image)
        {
            listv.Items[Index].ImageIndex = image;
        }

        public void SetItemText(int Index, string text)
        {
            listv.Items[Index].Text = text;
        }

        public void SetItemSelected(int Index, bool state)
        {
            listv.Items[Index].Selected = state;
        }

        public void SetSubItemText(int index, int subindex, string text)
        {
            listv.Items[index].SubItems[subindex + 1].Text = text;
        }

        public void RemoveItem(int index)
        {
            listv.Items.RemoveAt(index);
        }

        public void AddLargeImage(System.Drawing.Bitmap image)
        {
            listv.LargeImageList.Images.Add(image);
        }

        public void AddLargeIcon(System.Drawing.Icon icon)
        {
            listv.LargeImageList.Images.Add(icon);
        }

        /// <summary>
        /// Replaces the list with a new empty ImageList rather than emptying it, so a size set
        /// earlier through SetLargeImageSize goes back to the new list's default too.
        /// </summary>
        public void ClearLargeImages()
        {
            listv.LargeImageList = new ImageList();
        }

        /// <summary>
        /// Returns the width in element 0 and the height in element 1.
        /// </summary>
        public int[] GetLargeImageSize()
        {
            int[] size = new int[2];
            size[0] = listv.LargeImageList.ImageSize.Width;
            size[1] = listv.LargeImageList.ImageSize.Height;
            return size;
        }

        public void SetLargeImageSize(int x, int y)
        {
            listv.LargeImageList.ImageSize = new System.Drawing.Size(x, y);
        }

        public void AddSmallImage(System.Drawing.Bitmap image)
        {
            listv.SmallImageList.Images.Add(image);
        }

        public void AddSmallIcon(System.Drawing.Icon icon)
        {
            listv.SmallImageList.Images.Add(icon);
        }

        /// <summary>
        /// Same replacement as ClearLargeImages, applied to the small image list and its size.
        /// </summary>
        public void ClearSmallImages()
        {
            listv.SmallImageList = new ImageList();
        }

        public int[] GetSmallImageSize()
        {
            int[] size = new int[2];
            size[0] = listv.SmallImageList.ImageSize.Width;
            size[1] = listv.SmallImageList.ImageSize.Height;
            return size;
        }

        public void SetSmallImageSize(int x, int y)
        {
            listv.SmallImageList.ImageSize = new System.Drawing.Size(x, y);
        }

        public void AddColumnHeader(string title)
        {
            ColumnHeader coltitle = new ColumnHeader();
            coltitle.Text = title;
            listv.Columns.Add(coltitle);
        }

        public void ClearColumnHeaders()
        {
            listv.Columns.Clear();
        }

        public void InsertColumnHeader(int index, string title)
        {
            ColumnHeader coltitle = new ColumnHeader();
            coltitle.Text = title;
            listv.Columns.Insert(index, coltitle);
        }

        /// <summary>
        /// The int is the HorizontalAlignment value, 0 Left, 1 Right, 2 Center; SetColumnAlignment
        /// casts it back the same way.
        /// </summary>
        public int GetColumnAlignment(int index)
        {
            return (int)listv.Columns[index].TextAlign;
        }

        public string GetColumnTitle(int index)
        {
            return listv.Columns[index].Text;
        }

        public int GetColumnWidth(int index)
        {
            return listv.Columns[index].Width;
        }

        /// <summary>
        /// Finds the first header whose text equals header exactly, or returns -1 when none does.
        /// </summary>
        public int IndexOfColumnHeader(string header)
        {
            int index = 0;
            while (index < listv.Columns.Count)
            {
                if (listv.Columns[index].Text == header)
                {
                    return index;
                }
                else
                {
                    index++;
                }
            }
            return -1;
        }

        public void RemoveColumnHeader(int index)
        {
            listv.Columns.RemoveAt(index);
        }

        public void SetColumnAlignment(int index, int alignment)
        {
            listv.Columns[index].TextAlign = (HorizontalAlignment)alignment;
        }

        public void SetColumnWidth(int index, int width)
        {
            listv.Columns[index].Width = width;
        }

        public void SetColumnTitle(int index, string title)
        {
            listv.Columns[index].Text = title;
        }

        /// <summary>
        /// The handlers are removed before the control is disposed, so neither control event calls
        /// back into this wrapper afterwards.
        /// </summary>
        public void Dispose()
        {
            listv.ColumnClick -= new ColumnClickEventHandler(ColumnClickEvent);
            listv.SelectedIndexChanged -= new EventHandler(SelectedIndexChangedEvent);
            listv.Dispose();
        }
    }
}
