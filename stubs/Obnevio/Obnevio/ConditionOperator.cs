// Stands in for the maker's general library: Obnevio.ConditionOperator, the comparisons of a field
// condition in a repository search.
namespace Obnevio
{
    public enum ConditionOperator
    {
        Equal,
        DoesNotEqual,
        LessThan,
        LessThanEqual,
        GreaterThan,
        GreaterThanEqual,
        Contains,
        DoesNotContain,
        BeginsWith,
        EndsWith,
        Is,
        IsNot,
        HasValue,
        NoValue,
        HasSomeValue,
        HasNoValue,
        HasAllValues,
        HasSomeValues,
        HasNoneOfValues
    }
}
