using System.Collections.ObjectModel;
using System.Windows;
using Moq;
using NUnit.Framework;

// The grid view the device information list's columns (DynamicGridView) build on and the types a column's description
// (GridViewColumnInfo) names, standing in for PresentationFramework's as WpfUnderMono.cs explains; the columns only keep
// what is added and moved.
namespace System.Windows.Controls
{
    public class GridView : DependencyObject
    {
        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
    }

    public class GridViewColumn : DependencyObject
    {
    }
}

namespace System.Windows
{
    public class DataTemplate
    {
    }
}

namespace System.Windows.Data
{
    public class Binding
    {
    }
}

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The device information list's statistic columns: the grid shows the column collection's visible columns, passes
    /// a column the user moves on to the collection and follows the collection's shown and hidden columns.
    /// </summary>
    public class DeviceManagementListJobTests
    {
        [Test]
        public void ANoticeOfAnUnknownColumnLeavesTheGridFollowingLaterNotices()
        {
            SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
            var collection = new Mock<IColumnCollection>();
            var grid = new DynamicGridView { ColumnsCollection = collection.Object };
            grid.InitializeColumns();

            collection.Raise(c => c.ColumnsVisibilityChanged += null, 98, 0, false);
            collection.Raise(c => c.ColumnsVisibilityChanged += null, 99, 0, false);

            SolneDor.Controls.Helpers.GridViewColumnInfo column;
            collection.Verify(c => c.TryGetColumnInfo(99, out column), Times.Once);
        }
    }
}
