/*
 * A classification entry: a numeric Id paired with a settable Name.
 */
namespace Ocularis
{
    public interface IClassification
    {
        int Id { get; set; }

        string Name { get; set; }
    }
}
