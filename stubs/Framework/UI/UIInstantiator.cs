// Replacement for the maker's UI toolkit: the instantiator placed in views (a button, a score bar, ... made from a prefab on first use).
public class UIInstantiator : Instantiator.Instantiator
{
}
