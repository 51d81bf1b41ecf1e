// Stand-in for the maker's analytics event base (SynetroAnalytics.BasicEvent): events are classes whose OptionalParam/RequiredParam properties are their fields.
namespace SynetroAnalytics
{
	public class BasicEvent
	{
	}
}
