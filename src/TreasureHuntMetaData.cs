/// <summary>
/// Meta data of a scheduled treasure hunt. The hunt needs nothing beyond its schedule, so this
/// holds nothing; it names the meta type when the hunt's instance data is read.
/// </summary>
public class TreasureHuntMetaData
{
}
