/*
 * Averages the most recent values, up to the buffer size, using a circular buffer and a running
 * sum.
 */
namespace AdventureRPG
{
    class RollingAverage
    {
        private float[] sampleValues;
        private int sampleCount;
        private float valueSum;
        private int currentPosition;

        public RollingAverage(int bufferSize)
        {
            sampleValues = new float[bufferSize];
        }

        public void AddValue(float newValue)
        {
            valueSum -= sampleValues[currentPosition];
            valueSum += newValue;
            sampleValues[currentPosition] = newValue;
            currentPosition++;
            if (currentPosition > sampleCount)
            {
                sampleCount = currentPosition;
            }
            if (currentPosition >= sampleValues.Length)
            {
                currentPosition = 0;
                // On each wrap, the sum is rebuilt from the stored samples, which discards
                // rounding from the repeated subtract and add steps.
                valueSum = 0;
                foreach (float i in sampleValues)
                {
                    valueSum += i;
                }
            }
        }
        public float AverageValue
        {
            // This divides by the count of filled slots. With a buffer of 4 and values 2 and 4,
            // the average is 6 / 2 = 3.
            get { if (sampleCount == 0) return 0; return valueSum / sampleCount; }
        }
    }
}
