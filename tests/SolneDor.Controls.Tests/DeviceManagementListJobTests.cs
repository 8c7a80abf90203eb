using Moq;
using NUnit.Framework;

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
