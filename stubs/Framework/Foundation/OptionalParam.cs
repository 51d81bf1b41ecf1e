// Replacement for the maker's OptionalParam<T>: an analytics event field that is sent only once it has been set.
public struct OptionalParam<T> : IEventParam
{
	private readonly T value;
	private readonly bool hasValue;

	public OptionalParam(T value)
	{
		this.value = value;
		hasValue = true;
	}

	public bool HasValue
	{
		get { return hasValue; }
	}

	object IEventParam.Value
	{
		get { return value; }
	}

	public static implicit operator OptionalParam<T>(T value)
	{
		return new OptionalParam<T>(value);
	}

	public override string ToString()
	{
		return hasValue && value != null ? value.ToString() : string.Empty;
	}
}
