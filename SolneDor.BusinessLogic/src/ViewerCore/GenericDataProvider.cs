/*
 * Shows an ImportWrapper's text metadata in a WinForms ListView. PrepareListView sets up a
 * two-column detail view, and ShowInfo fills it with the metadata for a given time, rebuilding the
 * rows only when they differ from what is already shown. PrepareAlarmRanges and
 * RegisterSetTimeDelegate do nothing for this provider.
 */
using SolneDor.Base;
using SolneDor.DataAccess.ImageExport;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SolneDor.BusinessLogic.ViewerCore
{
    public class GenericDataProvider : IDataProvider
    {
        private readonly ImportWrapper _wrapper;

        internal GenericDataProvider(ImportWrapper wrapper)
        {
            _wrapper = wrapper;
        }

        /// <summary>
        /// ShowInfo's items fill these two columns, timestamp first and text second, so this setup
        /// is expected to run before it.
        /// </summary>
        public void PrepareListView(ListView lv)
        {
            lv.View = View.Details;
            lv.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lv.FullRowSelect = true;
            lv.GridLines = true;
            lv.ShowItemToolTips = true;

            lv.Columns.Clear();
            lv.Columns.AddRange(new[]
            {
                new ColumnHeader { Text = Resource1.HeaderDate, Width = 150 },
                new ColumnHeader { Text = "Text", Width = 400 },
            });
        }

        public void ShowInfo(ListView lv, long time)
        {
            var textMetaDatas = _wrapper.GetTextMetaData(time);
            bool update = false;
            // Rows are compared by reference: row i's Tag must be the very same metadata object at
            // position i. Equal but newly created objects still trigger a refill. A matching list
            // leaves the view untouched on repeated calls for the same time.
            if (lv.Items.Count != textMetaDatas.Count)
            {
                update = true;
            }
            else
            {
                for (int i = 0; i < textMetaDatas.Count; i++)
                {
                    if (lv.Items[i].Tag != (object)textMetaDatas[i])
                    {
                        update = true;
                        break;
                    }
                }
            }
            if (update)
            {
                var items = new List<ListViewItem>();
                foreach (var textMetaData in textMetaDatas)
                {
                    // The label joins the short date and the long time with " / ", both formatted
                    // with the current culture.
                    var item = new ListViewItem(textMetaData.OriginalTimestamp.ToShortDateString() + " / " + textMetaData.OriginalTimestamp.ToLongTimeString());
                    item.SubItems.Add(textMetaData.Text);
                    item.Tag = textMetaData;

                    items.Add(item);
                }
                // BeginUpdate/EndUpdate suppress redrawing while the list is cleared and refilled.
                lv.BeginUpdate();
                lv.Items.Clear();
                lv.Items.AddRange(items.ToArray());
                lv.EndUpdate();
            }
        }

        public void PrepareAlarmRanges(IList<Range> ranges)
        {
        }

        public void RegisterSetTimeDelegate(Action<long> del)
        {
        }
    }
}
