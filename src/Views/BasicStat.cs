/*
 * Computes descriptive statistics for a buffer of doubles and stores them in public fields.
 * CalcBasicStat sorts the values in place, moving a parallel time buffer along, so min, max and
 * quartiles are read by index. One pass then gathers raw power sums for mean, variance and skew,
 * and a second gathers central moments, the extremes inside the fences and the outliers.
 * CalcStartEndTime sorts a time buffer on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AuroraUIComponent.Views
{
    public class BasicStat
    {
        /// <summary>
        /// 데이터 개수
        /// </summary>
        public double N;

        /// <summary>
        /// 평균
        /// </summary>
        public double Ave;
        /// <summary>
        /// 표준편차
        /// </summary>
        public double Std;
        /// <summary>
        /// 최소
        /// </summary>
        public double Min;
        /// <summary>
        /// 최대
        /// </summary>
        public double Max;
        /// <summary>
        /// 중앙값
        /// </summary>
        public double Median;
        /// <summary>
        /// 1/4 사분위수
        /// </summary>
        public double P25;
        /// <summary>
        /// 3/4 사분위수
        /// </summary>
        public double P75;
        /// <summary>
        /// 비대칭도
        /// </summary>
        public double Skew;
        /// <summary>
        /// 뾰족한 정도
        /// </summary>
        public double Kur;
        /// <summary>
        /// 합
        /// </summary>
        public double Sum;
        /// <summary>
        /// 범위
        /// </summary>
        public double Range;
        /// <summary>
        /// 분산
        /// </summary>
        public double Var;
        /// <summary>
        /// n-1분산
        /// </summary>
        public double VarN;
        /// <summary>
        /// 표준편차
        /// </summary>
        public double StdN;
        /// <summary>
        /// 최빈값
        /// </summary>
        public double Mode;
        /// <summary>
        /// IQR
        /// </summary>
        public double IQR;
        /// <summary>
        /// IQR 최대
        /// </summary>
        public double IQR_Max;
        /// <summary>
        /// IQR 최소
        /// </summary>
        public double IQR_Min;
        /// <summary>
        /// IQR 하한
        /// </summary>
        public double IQR_LowerLimit;
        /// <summary>
        /// IQR 상한
        /// </summary>
        public double IQR_UpperLimit;
        /// <summary>
        /// 이상치
        /// </summary>
        public List<double> Outlier;

        /// <summary>
        /// 측정 시간
        /// </summary>
        public List<long> Time;
        public long MinMs;
        public long MaxMs;

        public BasicStat()
        {
            // Created once here; each CalcBasicStat call clears and refills it rather than
            // replacing it.
            Outlier = new List<double>();
        }

        /// <summary>
        /// Needs NumData of at least one and both buffers that long; both are reordered in place,
        /// values ascending.
        /// </summary>
        public unsafe void CalcBasicStat(int NumData, double* pDataBuf, long* pTimeBuf)
        {

            int i;
            int N = NumData;
            QuickSort2(pDataBuf, 0, N - 1, pTimeBuf);

            double sum = 0;
            double diff2 = 0;
            double diff3 = 0;
            double diff4 = 0;
            double val;

            double* pData = pDataBuf;
            long* pTime = pTimeBuf;
            for (i = 0; i < N; i++, pData++)
            {
                val = (*pData);
                sum += val;
                val *= (*pData);
                diff2 += val;
                val *= (*pData);
                diff3 += val;
                val *= (*pData);
                diff4 += val;
            }

            // 최소값 최대값
            Min = *pDataBuf;
            Max = pDataBuf[N - 1];
            Range = Max - Min;

            Sum = sum;
            Ave = sum / N;

            double ave = Ave;

            // Population variance as mean of squares minus squared mean; Abs stops a rounding
            // residue below zero from making Sqrt return NaN. Values 1, 2, 3 give 14/3 − 4 =
            // 0.667.
            Var = Math.Abs(diff2 / N - ave * ave);

            Std = Math.Sqrt(Var);
            double std = Std;

            // Third central moment expanded from raw moments, E[x³] − 3·mean·var − mean³, divided
            // by std³; when all values are equal, std is 0 and the result is NaN.
            Skew = (diff3 / N - 3 * ave * std * std - ave * ave * ave) / (std * std * std);

            // Nearest-rank picks on the sorted buffer: the index is N·p rounded half up and
            // clamped to N − 1. For N = 10 the indices are 3, 5 and 8; for N = 1 all three are 0.
            P25 = pDataBuf[Math.Min((int)((N * 0.25) + 0.5), N - 1)];
            Median = pDataBuf[Math.Min((int)((N * 0.5) + 0.5), N - 1)];
            P75 = pDataBuf[Math.Min((int)((N * 0.75) + 0.5), N - 1)];

            IQR = P75 - P25;

            IQR_UpperLimit = P75 + IQR * 1.5;
            IQR_LowerLimit = P25 - IQR * 1.5;

            double diff = 0;
            diff2 = 0;
            diff3 = 0;
            diff4 = 0;

            double MinIQR = P25;
            double MaxIQR = P75;
            double lowerLimit = IQR_LowerLimit;
            double upperLimit = IQR_UpperLimit;

            Outlier.Clear();

            // At most 15 low and 15 high outliers are kept; null slots mark unused entries and are
            // dropped when copied into Outlier.
            double?[] tempMinArr = new double?[15];
            double?[] tempMaxArr = new double?[15];

            long?[] tempMinTime = new long?[15];
            long?[] tempMaxTime = new long?[15];


            int period = 15;
            int it = 0;
            int im = -1;

            double itemp = double.MaxValue;
            double mtemp = double.MinValue;

            pData = pDataBuf;
            // diff2 sums squared deviations and diff3 sums fourth-power deviations (diff squared
            // again), feeding the sample variance and kurtosis.
            for (i = 0; i < N; i++, pData++)
            {
                val = (*pData);
                diff = val - ave;
                diff *= diff;
                diff2 += diff;
                diff *= diff;
                diff3 += diff;

                // These end as the smallest and largest values strictly inside the fences,
                // starting from the quartiles themselves.
                if ((val < MinIQR) && (val > lowerLimit))
                    MinIQR = val;
                if ((val > MaxIQR) && (val < upperLimit))
                    MaxIQR = val;

                // Sorted order makes these the 15 smallest values below the lower fence; comparing
                // with the last pick skips repeats of the same value.
                if (it < period && val < lowerLimit && val != itemp)
                {
                    tempMinArr[it++] = val;
                    itemp = val;
                }
                else if (val > upperLimit && val != mtemp)
                {
                    // A 15-slot ring that overwrites as it wraps, leaving the 15 largest distinct
                    // values above the upper fence, not necessarily in ascending order once it has
                    // wrapped.
                    im = (im + 1) % period;
                    tempMaxArr[im] = val;
                    mtemp = val;
                }
            }
            Outlier.AddRange(tempMinArr.Where(x => x != null).Select(x => (double)x));
            Outlier.AddRange(tempMaxArr.Where(x => x != null).Select(x => (double)x));

            // Sample variance with the n − 1 divisor; with N = 1 this is 0/0, so NaN.
            VarN = diff2 / (N - 1);
            StdN = Math.Sqrt(VarN);

            // Fourth central moment over squared population variance, without subtracting 3.
            Kur = diff3 / N / ((diff2 / N) * (diff2 / N));

            IQR_Min = MinIQR;
            IQR_Max = MaxIQR;

            this.N = N;
        }

        /// <summary>
        /// Sorts the time buffer in place and keeps its first and last entries; NumData must be at
        /// least one.
        /// </summary>
        public unsafe void CalcStartEndTime(int NumData, long* pTimeBuf)
        {
            QuickSort(pTimeBuf, 0, NumData-1);

            MinMs = *pTimeBuf;
            MaxMs = pTimeBuf[NumData - 1];
        }

        /// <summary>
        /// Quicksort with a middle pivot; each swap in pValue is mirrored in pTime so every time
        /// stays paired with its value.
        /// </summary>
        static unsafe void QuickSort2<T1, T2>(T1* pValue, int left, int right, T2* pTime) where T1 : unmanaged where T2 : unmanaged
        {            
            int i = left;
            int j = right;

            T1 pivot = pValue[(left + right) / 2];

            do
            {
                while (Comparer<T1>.Default.Compare((pValue[i]), pivot) < 0) i++;
                while (Comparer<T1>.Default.Compare((pValue[j]), pivot) > 0) j--;

                if (i <= j)
                {
                    T1 temp = pValue[i];
                    pValue[i] = pValue[j];
                    pValue[j] = temp;

                    T2 tempt = pTime[i];
                    pTime[i] = pTime[j];
                    pTime[j] = tempt;

                    i++;
                    j--;
                }
            } while (i <= j);

            if (left < j)
                QuickSort2(pValue, left, j, pTime);
            if (i < right)
                QuickSort2(pValue, i, right, pTime);
        }

        static unsafe void QuickSort<T>(T* pValue, int left, int right) where T : unmanaged
        {
            int i = left;
            int j = right;

            T pivot = pValue[(left + right) / 2];

            do
            {
                while (Comparer<T>.Default.Compare((pValue[i]), pivot) < 0) i++;
                while (Comparer<T>.Default.Compare((pValue[j]), pivot) > 0) j--;

                if (i <= j)
                {
                    T temp = pValue[i];
                    pValue[i] = pValue[j];
                    pValue[j] = temp;
                    i++;
                    j--;
                }
            } while (i <= j);

            if (left < j)
                QuickSort(pValue, left, j);
            if (i < right)
                QuickSort(pValue, i, right);
        }
    }    
}
