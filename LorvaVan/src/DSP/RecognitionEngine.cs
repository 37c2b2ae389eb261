using LorvaVan;

namespace DSP
{
    public class RecognitionEngine
    {
        /// <summary>
        /// The MFCC-with-pitch feature vector of the signal: the cepstral vector with the mean F0
        /// after it.
        /// </summary>
        public static double[] FeatureVectorMFCCPitch(int[] signal)
        {
            return new MFCC(signal).CepstralVectorWithPitch();
        }
    }

    
}
