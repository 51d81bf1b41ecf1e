// Stand-in for the maker's Synetro.ConfigurationManager (game-typed part; the work is in stubs/Framework/Config/ConfigurationManagerBase.cs): serves the game's Configuration read from Resources/Configuration.json.
namespace Synetro
{
    public class ConfigurationManager : ConfigurationManagerBase<Configuration>
    {
        public const string RESOURCE_NAME = "Configuration";

        public ConfigurationManager() : base(RESOURCE_NAME)
        {
        }

        /// <summary>
        /// The section of type T from the current configuration manager; the first call creates one
        /// when none exists yet.
        /// </summary>
        public static T Get<T>() where T : class
        {
            ConfigurationManager current = Current as ConfigurationManager;
            if (current == null)
            {
                current = new ConfigurationManager();
            }
            return current.GetConfig<T>();
        }
    }
}
