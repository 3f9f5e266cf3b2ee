// The project's own SDK logic (TorsaNix.Utils): the base of SystemRandomGenerator and UnityRandomGenerator.
namespace TorsaNix.Utils
{
    /// <summary>A seeded generator: setting Seed stores it and lets the subclass re-seed its source.</summary>
    public abstract class RandomGenerator
    {
        protected uint _seed;

        public uint Seed
        {
            get { return _seed; }
            set
            {
                _seed = value;
                SeedUpdated();
            }
        }

        public abstract uint Rand();

        protected virtual void SeedUpdated()
        {
        }
    }
}

namespace TorsaNix.Utils.Extensions
{
    /// <summary>
    /// The namespace imported at RentaBex/CrossPromo/Plugin/Manager/AnalyticsManager.cs:13. Its string.Md5Sum()
    /// there binds to the game's ExtensionMethods.Extensions.Md5Sum; a second one here would be ambiguous.
    /// </summary>
    public static class StringExtensions
    {
    }
}
