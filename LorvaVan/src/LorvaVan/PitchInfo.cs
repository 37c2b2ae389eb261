/*
 * Holds one frame's pitch candidates for Pitch.process: slot 0 is preset as the unvoiced candidate
 * with frequency and strength 0, so nCandidates starts at 1.
 */
namespace LorvaVan
{
  public class PitchInfo
    {
        public double intensity;
        public int maxnCandidates;
        public int nCandidates;
        public int[] imax;
        public double[] frequency;
        public double[] strength;
        public PitchInfo(int maxnCandidates)
        {
            this.maxnCandidates = maxnCandidates;
            imax = new int[maxnCandidates + 1];
            frequency = new double[maxnCandidates];
            strength = new double[maxnCandidates];
            nCandidates = 1;
            frequency[0] = 0;
            strength[0] = 0;
        }
    }
}
