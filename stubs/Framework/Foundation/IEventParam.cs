// Replacement for the maker's event parameter contract: what OptionalParam<T>/RequiredParam<T> expose to the analytics code that reads them.
public interface IEventParam
{
	bool HasValue { get; }

	bool IsRequired { get; }

	object Value { get; }
}
