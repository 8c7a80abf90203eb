/*
 * People statistics mode: none, by age, or by gender.
 */
namespace SolneDor.Controls
{
    public enum PeopleStatsMode
    {
        NONE,
        AGE,
        GENDER
    }
}
