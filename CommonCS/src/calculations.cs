namespace CommonCS
{
    /// This class contains various statistical calculations that user is alowed to perform. aka sum, average, standard deviation
	public static class Calculations
	{
        /// Calculates the average value for a given list of Ints
        public static double Average(int[] list)
		{
            // The sum is a long, so large inputs such as two values of 2,000,000,000 do not overflow.
            long sum = 0;
            for (int i = 0; i < list.Length; i++)
			{
				sum = sum + list[i];
			}
			return (((double)sum)/list.Length);
		}

        /// Calculates the average value for a given list of Doubles
        public static double Average(double[] list)
		{
			double sum=0;
			for (int i=0; i<list.Length; i++)
			{
				sum=sum+list[i];
			}
			return (sum/list.Length);
		}

        /// Calculates the average of the squared values for a given list of Ints
        public static double AverageSquared(int[] list)
		{
			double sum=0;
			for (int i=0; i<list.Length; i++)
			{
				// The product is computed in double, so values above 46340 do not overflow.
				sum=sum+((double)list[i]*list[i]);
			}
			return (sum/list.Length);
		}

        /// Calculates the variance for a given list 
        public static double Deviation(int[] list)
		{
			double sum=0;
			double sumpower2=0;
			double avg;
			double avgpower2=0;
			for (int i=0; i<list.Length; i++)
			{
				sum=sum+list[i];
				sumpower2=sumpower2+((double)list[i]*list[i]);
			}
			avg=sum/list.Length;
			avgpower2=sumpower2/list.Length;
			return avgpower2-(avg*avg);
		}

        /// Calculates an APPROXIMATED variance on 50% of the passed in data
        public static double ApproxDeviation(int[] list)
        {
            double sum = 0;
            double sumpower2 = 0;
            double avg;
            double avgpower2 = 0;
            int count = 0;
            for (int i = 0; i < list.Length; i += 2)
            {
                sum = sum + list[i];
                sumpower2 = sumpower2 + ((double)list[i] * list[i]);
                count++;
            }
            avg = sum / count;
            avgpower2 = sumpower2 / count;
            return avgpower2 - (avg * avg);
        }
    }
}
