// Stand-in for DevExpress.Mvvm.POCO.ViewModelSource (DevExpress.Mvvm): 061's export view models are created from a
// constructor expression; the stand-in runs that expression and hands back the view model it builds.
using System;
using System.Linq.Expressions;

namespace DevExpress.Mvvm.POCO
{
    public static class ViewModelSource
    {
        public static T Create<T>(Expression<Func<T>> constructorExpression) => constructorExpression.Compile()();
    }
}
