/*
 * Integer pseudo-random generator built from two linear congruential generators whose states are
 * combined by subtraction. All state is static and shared, and Init must seed it before any Next
 * call.
 */
namespace Welnovel.Chromatogram.Manager
{
    static class Random
    {
        const int BaseM1 = 2147483563;
        const int BaseM2 = 2147483399;

        static int _baseS1;
        static int _baseS2;

        /// <summary>
        /// When seed1 is even, the seeds swap roles. For example, Init(3, 5) gives states 4 and 6,
        /// while Init(4, 5) gives 6 and 5.
        /// </summary>
        public static void Init(int seed1, int seed2)
        {
            if (seed1%2 == 0)
            {
                _baseS1 = seed2%(BaseM1 - 1) + 1;
                _baseS2 = seed1%(BaseM2 - 1) + 1;
            }
            else
            {
                _baseS1 = seed1%(BaseM1 - 1) + 1;
                _baseS2 = seed2%(BaseM2 - 1) + 1;
            }
        }

        public static int Next(int min, int max)
        {
            return min + Next(max - min);
        }

        /// <summary>
        /// max must be non-zero, since zero throws DivideByZeroException. Next(min, max) therefore
        /// yields min through max - 1.
        /// </summary>
        public static int Next(int max)
        {
            return Next()%max;
        }

        public static int Next()
        {
            // First generator
            int k = _baseS1/53668;
            // k * 53668 splits the state so the product stays within int range: 53668 * 40014 +
            // 12211 equals BaseM1, and 52774 * 40692 + 3791 equals BaseM2.
            _baseS1 = 40014*(_baseS1 - k*53668) - k*12211;
            if (_baseS1 < 0) _baseS1 += BaseM1;

            // Second generator
            k = _baseS2/52774;
            _baseS2 = 40692*(_baseS2 - k*52774) - k*3791;
            if (_baseS2 < 0) _baseS2 += BaseM2;

            // Combine the values	
            var value = _baseS1 - _baseS2;
            if (value < 1) value += (BaseM1 - 1);

            return value;
        }
    }
}
