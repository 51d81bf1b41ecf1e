// Replacement for the maker's event parameter contract: what OptionalParam<T>/RequiredParam<T> expose to the analytics code that reads them.
public interface IEventParam
{
	bool HasValue { get; }

	object Value { get; }
}
