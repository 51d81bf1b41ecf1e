// Replacement for the maker's UI toolkit: the yes/no result a dialog view closes with.
public enum ViewResult
{
    No,
    Yes
}
