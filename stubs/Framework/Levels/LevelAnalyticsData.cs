// Replacement for the maker's level library (MainLevels): what analytics reports about a level.
public class LevelAnalyticsData
{
	public string databaseAssetBundleName;
	public string databaseAssetBundleUrl;
	public bool isHard;
	public string levelDatabaseHash;
	public string levelDatabaseName;
	public int levelDatabaseRevision;
	public string levelFilename;
	public string levelHash;
	public int levelNumber;

	public static LevelAnalyticsData Create(LevelProxy levelProxy)
	{
		LevelDatabase database = levelProxy.RootDatabase;
		LevelAnalyticsData data = new LevelAnalyticsData();
		data.databaseAssetBundleName = database != null ? database.AssetBundleFilename : string.Empty;
		data.databaseAssetBundleUrl = string.Empty;
		data.isHard = levelProxy.LevelDifficulty == LevelDifficulty.Hard;
		data.levelDatabaseName = database != null ? database.Identifier.ToString() : string.Empty;
		data.levelDatabaseHash = StableHash(data.levelDatabaseName);
		data.levelDatabaseRevision = 1;
		data.levelFilename = levelProxy.LevelAssetName;
		data.levelHash = StableHash(data.levelFilename);
		data.levelNumber = levelProxy.HumanNumber;
		return data;
	}

	static string StableHash(string text)
	{
		uint hash = 2166136261;
		foreach (char c in text ?? string.Empty)
		{
			hash = (hash ^ c) * 16777619;
		}
		return hash.ToString("x8");
	}
}
