// Stand-in for the Active Directory object picker (Tulpep.ActiveDirectoryObjectPicker), a Windows Forms common
// dialog. No directory can be reached here, so there is nothing to pick: the dialog returns Cancel and selects
// nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Tulpep.ActiveDirectoryObjectPicker
{
    public enum ObjectTypes
    {
        Users,
        Groups
    }

    public enum Locations
    {
        JoinedDomain,
        All
    }

    public class DirectoryObject
    {
        public string Name { get; }

        public object[] FetchedAttributes { get; }
    }

    public class DirectoryObjectPickerDialog : CommonDialog
    {
        public ObjectTypes AllowedObjectTypes { get; set; }

        public ObjectTypes DefaultObjectTypes { get; set; }

        public Locations AllowedLocations { get; set; }

        public Locations DefaultLocations { get; set; }

        public bool MultiSelect { get; set; }

        public bool ShowAdvancedView { get; set; }

        public Collection<string> AttributesToFetch { get; set; }

        public DirectoryObject SelectedObject => null;

        public DirectoryObject[] SelectedObjects { get; } = new DirectoryObject[0];

        public override void Reset()
        {
        }

        /// <summary>
        /// No directory answers here, so nothing can be picked and the dialog ends as cancelled.
        /// </summary>
        protected override bool RunDialog(IntPtr hwndOwner) => false;
    }
}
