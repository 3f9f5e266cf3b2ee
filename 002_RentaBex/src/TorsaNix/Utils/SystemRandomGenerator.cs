using System;
namespace TorsaNix.Utils {
	/// <summary>
	/// Generator backed by System.Random.
	/// </summary>
	public class SystemRandomGenerator : RandomGenerator {
		Random _random;
		
		/// <summary>
		/// Initializes a new system random generator.
		/// </summary>
		public SystemRandomGenerator () {
			_random = new Random();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TorsaNix.Utils.SystemRandomGenerator"/> class.
		/// </summary>
		/// <param name="seed">Seed.</param>
		public SystemRandomGenerator(uint seed) {
			Seed = seed;
		}
		
		/// <summary>
		/// Generate a random number
		/// </summary>
		public override uint Rand() {
			// Each result is also stored as the current seed, but _random is not re-created here,
			// so the sequence continues from the same instance. Next() never exceeds int.MaxValue
			// - 1.
			_seed = (uint)_random.Next();
			return _seed;
		}
		
		/// <summary>
		/// Occurs when the current seed has been updated
		/// </summary>
		protected override void SeedUpdated () {
			// The unchecked cast turns seeds above int.MaxValue into negative ints.
			_random = new System.Random((int)_seed);
		}
	}
}
