using LorvaVan;

namespace DSP
{
    public class RecognitionEngine
    {
        /// <summary>
        /// Always returns null.
        /// </summary>
        public static double[] FeatureVectorMFCCPitch(int[] signal)
        {
            return null;
        }
    }

    
}
