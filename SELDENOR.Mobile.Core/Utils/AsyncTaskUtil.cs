/*
 * Retries an asynchronous operation that may throw, either on a linear schedule or on a randomized
 * growing one. Both retry methods run the same loop: run the action and return its result on
 * success. On failure they wait and try again, and once the retry budget is spent they rethrow the
 * last exception with its original stack trace. The exponential variant keeps its last delay in a
 * local variable and passes it back into GetRandomizedExponentialTimeoutMsec, which draws from one
 * shared Random. The constants are the default arguments of both methods.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;

namespace SELDENOR.Mobile.Core.Utils
{
    public static class AsyncTaskUtil
    {
        /// <summary>
        /// Default retry count: an action that keeps failing runs once and is then retried this
        /// many times, 101 runs in all, before its exception is rethrown.
        /// </summary>
        public const int _RetryCount = 100;
        public const int _FromRetryTimeoutMsec = 500;
        public const int _ToRetryTimeoutMsec = 10000;
        public const double _ExponentialBase = 1.2;
        public const double _RandomFactor = 0.35;

        #region Private

        private static readonly Random random = new Random();

        /// <summary>
        /// Returns randomized exponential timeout in ms.
        /// </summary>
        public static double GetRandomizedExponentialTimeoutMsec(double actualTimeout, double fromDelayBaseMsec, double exponentialBase, double randomFactor)
        {
            // With the defaults, the first call gives 500 * 1.2 = 600 ms. That is scaled by a
            // random factor in [0.65, 1.35), so about 390 to 810 ms. Each result feeds the next
            // call, so the delay grows about 1.2-fold each time.
            actualTimeout = ((actualTimeout + fromDelayBaseMsec) * exponentialBase * (1 - randomFactor + randomFactor * 2 * random.NextDouble()));
            return actualTimeout;
        }
        #endregion

        #region Public

        /// <summary>
        /// Retry Async given action on Exception increasing retry timeout linearly.
        /// </summary>
        public static async Task<T> RetryActionAsync<T>(Func<Task<T>> action, int numRetries = _RetryCount, int fromRetryTimeoutMsec = _FromRetryTimeoutMsec, int toRetryTimeoutMsec = _ToRetryTimeoutMsec)
        {
            T resultObj = default(T);

            if (action == null)
                throw new ArgumentNullException("action");

            // Integer step by which the wait shrinks for each remaining retry; Math.Max avoids
            // dividing by zero when numRetries is 0 or less. With 3 retries from 500 to 10000 ms
            // the step is 9500 / 3 = 3166, and the three waits are 502, 3668 and 6834 ms.
            var decreaseStep = (toRetryTimeoutMsec - fromRetryTimeoutMsec) / Math.Max(numRetries, 1);

            while (true)
            {
                try
                {
                    resultObj = await action();
                    break;
                }
                catch (Exception ex)
                {
                    if (numRetries <= 0)
                    {
                        // Rethrows the last failure with its original stack trace rather than one
                        // starting in this catch block.
                        ExceptionDispatchInfo.Capture(ex).Throw();
                        throw;
                    }
                    await Task.Delay(toRetryTimeoutMsec - decreaseStep * numRetries);
                }
                finally
                {
                    numRetries--;
                }
            }

            return resultObj;
        }

        /// <summary>
        /// Retry Async given action on Exception increaing retry timeout with exponential back-off algorithm.
        /// </summary>
        public static async Task<T> RetryActionRandomizedExponentialAsync<T>(Func<Task<T>> action, 
            int numRetries = _RetryCount, int fromDelayBaseMsec = _FromRetryTimeoutMsec,
            double exponentialBase = _ExponentialBase, double randomFactor = _RandomFactor)
        {
            T resultObj = default(T);
            var actualTimeout = 0.0;

            if (action == null)
                throw new ArgumentNullException("action");

            if (fromDelayBaseMsec < 0)
                throw new ArgumentOutOfRangeException("fromDelayBaseMsec");

            if (exponentialBase <= 0)
                throw new ArgumentOutOfRangeException("exponentialBase");

            // Keeping randomFactor within 0 to 1 keeps the random multiplier between 1 -
            // randomFactor and 1 + randomFactor, never below zero, so the computed delay is never
            // negative.
            if (randomFactor < 0 || randomFactor > 1)
                throw new ArgumentOutOfRangeException("randomFactor");

            while (true)
            {
                try
                {
                    resultObj = await action();
                    break;
                }
                catch (Exception ex)
                {
                    if (numRetries <= 0)
                    {
                        ExceptionDispatchInfo.Capture(ex).Throw();
                        throw;
                    }

                    // The delay carries over between failures and the base is added each time;
                    // with randomFactor 0 and the defaults the waits are 600, then (600 + 500) *
                    // 1.2 = 1320, then 2184 ms.
                    actualTimeout = GetRandomizedExponentialTimeoutMsec(actualTimeout, fromDelayBaseMsec, exponentialBase, randomFactor);

                    await Task.Delay(Convert.ToInt32(actualTimeout));
                }
                finally
                {
                    numRetries--;
                }
            }

            return resultObj;
        }

        #endregion
    }
}
