// Replacement for the maker's RequiredParam<T>: an analytics event field that is always sent (its default when never set).
public struct RequiredParam<T> : IEventParam
{
	private readonly T value;

	public RequiredParam(T value)
	{
		this.value = value;
	}

	public bool HasValue
	{
		get { return true; }
	}

	object IEventParam.Value
	{
		get { return value; }
	}

	public static implicit operator RequiredParam<T>(T value)
	{
		return new RequiredParam<T>(value);
	}

	public override string ToString()
	{
		return value != null ? value.ToString() : string.Empty;
	}
}
