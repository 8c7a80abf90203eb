// Stand-in for the filter criteria of DevExpress.Data.Filtering (DevExpress.Data) that 061's alarm and system list
// sets as its tree list's fixed filter: a criterion tells whether a row fits it, reading the row's properties by name.
using System.Runtime.CompilerServices;
using DevExpress.Data.Helpers;

[assembly: InternalsVisibleTo("DevExpress.Xpf.Grid")]

namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        internal abstract bool Fit(object row);
    }

    public enum BinaryOperatorType { Equal }

    public class BinaryOperator : CriteriaOperator
    {
        private readonly string propertyName;
        private readonly object value;

        // Equal is the one operator type that the callers use.
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
        {
            this.propertyName = propertyName;
            this.value = value;
        }

        internal override bool Fit(object row) => Equals(RowProperties.GetValue(row, propertyName), value);
    }

    public class NotOperator : CriteriaOperator
    {
        private readonly CriteriaOperator operand;

        public NotOperator(CriteriaOperator operand)
        {
            this.operand = operand;
        }

        internal override bool Fit(object row) => !operand.Fit(row);
    }
}

namespace DevExpress.Data.Helpers
{
    // Stand-in for DevExpress.Data.Helpers (a namespace that 061's ArchiveControlViewModel names): reads a row's
    // property by its name, for the criteria above.
    internal static class RowProperties
    {
        internal static object GetValue(object row, string name) =>
            row == null ? null : System.ComponentModel.TypeDescriptor.GetProperties(row)[name]?.GetValue(row);
    }
}
