// Replacement for the maker's [SingletonAssetPath]: names the asset a SingletonAsset<T> is loaded from.
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class SingletonAssetPathAttribute : Attribute
{
	public SingletonAssetPathAttribute(string path)
	{
		Path = path;
	}

	public string Path { get; private set; }

	/// <summary>
	/// The Resources.Load name: the part after "Resources/" without extension, else the file name.
	/// "Assets/[Database]/Resources/ItemDatabase.asset" gives "ItemDatabase".
	/// </summary>
	public string ResourceName
	{
		get
		{
			string path = Path.Replace('\\', '/');
			int resources = path.LastIndexOf("/Resources/", StringComparison.Ordinal);
			path = resources >= 0 ? path.Substring(resources + "/Resources/".Length) : path.Substring(path.LastIndexOf('/') + 1);
			int dot = path.LastIndexOf('.');
			return dot > 0 ? path.Substring(0, dot) : path;
		}
	}
}
