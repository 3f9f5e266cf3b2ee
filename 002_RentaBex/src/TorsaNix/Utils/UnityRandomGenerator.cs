/*
 * Random generator built on UnityEngine.Random whose state travels in Seed between calls.
 */
using UnityEngine;

namespace TorsaNix.Utils {
    /// <summary>
    /// Unity random generator.
    /// </summary>
    public class UnityRandomGenerator : RandomGenerator {
        public UnityRandomGenerator() {
            // Starts from the current global Unity seed.
            Seed = (uint) Random.seed;
        }

        public UnityRandomGenerator(uint seed) {
            Seed = seed;
        }

        public override uint Rand() {
            // Loads this generator's seed into the global state before drawing, then saves the
            // advanced state back. The sequence therefore continues from its own seed, but the
            // global Unity state is left changed.
            Random.seed = (int) Seed;
            // The upper bound is exclusive, and negative draws wrap when cast, so -1 becomes
            // 4294967295.
            var valRand = (uint) Random.Range(int.MinValue, int.MaxValue);
            Seed = (uint) Random.seed;
            return valRand;
        }
    }
}
