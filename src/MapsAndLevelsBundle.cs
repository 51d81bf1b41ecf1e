/*
 * Singleton asset loaded from the Resources path given in its attribute.
 */
using Synetro;

[SingletonAssetPath("Assets/[Database]/Resources/MapsAndLevelsBundle.asset")]
public class MapsAndLevelsBundle : SingletonAsset<MapsAndLevelsBundle>
{
}
