/*
 * Checks detected document quadrilaterals and drives an auto-snap state machine from them. A quad
 * is eight ints, four x/y corners in order. AddOne validates a quad by area ratio and corner
 * angles, rotates it so a fixed corner comes first, and pushes it into a rolling queue.
 * GetCurrentEstimate is meant to be polled repeatedly. It averages each corner across the queue
 * with one outlier allowed, and moves the state from Standby through WaitForAutoSnap to
 * OnAutoSnap, raising events on the way. PreviewWidth and PreviewHeight must be set before any
 * estimate is produced, and StartCoolDown restarts the cycle after a snap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Util
{
    public class DocumentQuadsUtility : IDocumentQuadsUtility
    {

        /// <summary>
        /// save the result of quads since last scanning
        /// </summary>
        private int _sampleSize;

        /// <summary>
        /// Rotated quads stamped with milliseconds since _initTime.
        /// </summary>
        private Queue<QuadsWithTimeStamp> _sampleQueue;

        /// <summary>
        /// Reference time for the 3000 ms cool-down. It is set in the constructor and reset by
        /// StartCoolDown.
        /// </summary>
        private DateTime _initTime;

        /// <summary>
        /// Time WaitForAutoSnap was entered. Convergence must last more than 1500 ms from here
        /// before a snap is requested.
        /// </summary>
        private DateTime _autoSnapStartTime;

        /// <summary>
        /// The add accessor only stores a handler when none is subscribed. A second subscriber is
        /// ignored until the first one is removed.
        /// </summary>
        public event EventHandler OnRequestAutoSnap
        {
            add
            {
                if (_onRequestAutoSnap == null)
                    _onRequestAutoSnap += value;
            }
            remove
            {
                _onRequestAutoSnap -= value;
            }
        }
        /// <summary>
        /// Same single-subscriber rule as OnRequestAutoSnap.
        /// </summary>
        public event EventHandler OnStartPrepareAutoSnap
        {
            add
            {
                if (_onStartPrepareAutoSnap == null)
                    _onStartPrepareAutoSnap += value;
            }
            remove
            {
                _onStartPrepareAutoSnap -= value;
            }
        }
        /// <summary>
        /// Same single-subscriber rule. Unlike the other two events, this one is raised even when
        /// auto-snap is disabled.
        /// </summary>
        public event EventHandler OnStopPrepareAutoSnap
        {
            add
            {
                if (_onStopPrepareAutoSnap == null)
                    _onStopPrepareAutoSnap += value;
            }
            remove
            {
                _onStopPrepareAutoSnap -= value;
            }
        }
        private EventHandler _onRequestAutoSnap;
        private EventHandler _onStartPrepareAutoSnap;
        private EventHandler _onStopPrepareAutoSnap;        

        

        /// <summary>
        /// Divides x coordinates into the 0..1 range before averaging. If either preview dimension
        /// is null, GetCurrentEstimate returns null.
        /// </summary>
        public int? PreviewWidth { get; set; }

        public int? PreviewHeight { get; set; }

        private bool _isAutoSnapEnabled;
        /// <summary>
        /// Setting true forces CoolDown, even from ShutDown. Setting false forces ShutDown and
        /// empties the queue. Only the start and request events check this flag.
        /// </summary>
        public bool AutoSnapEnabled
        {
            get { return _isAutoSnapEnabled; }
            set
            {
                _isAutoSnapEnabled = value;
                if (value)
                {
                    _currentState = AutoSnapState.CoolDown;
                }
                else
                {
                    _currentState = AutoSnapState.ShutDown;
                    Clear();
                }
            }
        }

        private AutoSnapState _currentState;

        /// <summary>
        /// AutoSnapEnabled is set through the property, so a new instance starts in CoolDown.
        /// </summary>
        public DocumentQuadsUtility(int sampleSize = 5)
        {
            _sampleSize = sampleSize;
            _sampleQueue = new Queue<QuadsWithTimeStamp>(_sampleSize);
            _initTime = DateTime.Now;
            AutoSnapEnabled = true;
        }

        /// <summary>
        /// Rotates the array left in place, so [a,b,c,d] with shift 1 becomes [b,c,d,a]. The shift
        /// is first reduced modulo the length.
        /// </summary>
        void LeftShiftArray<T>(T[] arr, int shift)
        {
            shift = shift % arr.Length;
            var buffer = new T[shift];
            Array.Copy(arr, buffer, shift);
            Array.Copy(arr, shift, arr, 0, arr.Length - shift);
            Array.Copy(buffer, 0, arr, arr.Length - shift, shift);
        }

        /// <summary>
        /// Rejects any array that is not exactly eight ints. It then classifies the quad by its
        /// shoelace area divided by bitmapSize and by its four interior angles.
        /// </summary>
        public AddQuadsResult CheckOne(int[] quads, int bitmapSize)
        {
            if (quads == null || quads.Length != 8)
            {
                return AddQuadsResult.InValid;
            }
            // For example, an 800x600 rectangle against a bitmapSize of 1,000,000 gives 480000 /
            // 1000000 = 0.48.
            var areaRatio = (float)GetSize(quads) / (float)bitmapSize; ;
            var angles = CheckForAngles(quads);
            return AnalyizeQuads(areaRatio, angles);
        }

        public AddQuadsResult AddOne(int[] quads, int bitmapSize)
        {
            var result = CheckOne(quads, bitmapSize);
            if (result != AddQuadsResult.Good)
            {
                return result;
            }

            // if it is a good quads, find the one nearest to TopLeft corner. push to the front
            var shift = 0;
            // The corner with the smallest x*y product counts as the top-left one, and ties keep
            // the earlier corner. For example, (10,500) scores 5000 and beats (100,100) at 10000.
            var minimumDistanceToOrigin = quads[0] * quads[1];
            for (var i = 1; i < 4; i++)
            {
                if ((quads[i * 2] * quads[i * 2 + 1]) < minimumDistanceToOrigin)
                {
                    minimumDistanceToOrigin = (quads[i * 2] * quads[i * 2 + 1]);
                    shift = i;
                }
            }
            if (shift != 0)
            {
                // Shifting by twice the corner index keeps each x/y pair together.
                LeftShiftArray(quads, shift * 2);
            }
            // put it in to the sample queue
            if (_sampleQueue.Count == _sampleSize)
            {
                // Drops the oldest sample so the queue never exceeds _sampleSize.
                _sampleQueue.Dequeue();
            }
            // Stores the caller's array itself, already rotated in place.
            _sampleQueue.Enqueue(new QuadsWithTimeStamp { Quads = quads, InsertedTime = (DateTime.Now - _initTime).TotalMilliseconds });
            if (_sampleQueue.Count == _sampleSize)
            {
                // Leaves CoolDown only when the queue is full and more than 3000 ms have passed
                // since _initTime.
                if (DateTime.Now - _initTime > TimeSpan.FromMilliseconds(3000) && _currentState == AutoSnapState.CoolDown)
                    _currentState = AutoSnapState.Standby;
            }
            return result;
        }

        /// <summary>
        /// A ratio outside 0.1..1 or any angle outside 0.78..2.35 rad (about 45° to 135°) is
        /// InValid. A ratio below 0.3 is TooSmall. Any angle outside 1.2..1.9 rad (about 69° to
        /// 109°) is BadAngle. The order matters: a 0.25 ratio with square corners is TooSmall,
        /// while a 0.25 ratio with a 30° corner is InValid.
        /// </summary>
        AddQuadsResult AnalyizeQuads(float ratio, double[] angles)
        {
            if (ratio < 0.1f || ratio > 1)
            {
                return AddQuadsResult.InValid;
            }

            foreach (var angle in angles)
            {
                if (angle < 0.78 || angle > 2.35)
                {
                    return AddQuadsResult.InValid;
                }
            }
            if (ratio < 0.3f)
            {
                return AddQuadsResult.TooSmall;
            }
            foreach (var angle in angles)
            {
                if (angle < 1.2 || angle > 1.9)
                {
                    return AddQuadsResult.BadAngle;
                }
            }
            return AddQuadsResult.Good;
        }

        /// <summary>
        /// Returns null until at least three samples exist. The result is non-null only when every
        /// corner has converged, because a failed convergence check replaces ret with null.
        /// </summary>
        public int[] GetCurrentEstimate()
        {
            if (_sampleQueue.Count < 3)
            {
                return null;
            }
            int[] ret = new int[8];

            // Passed by ref because the check can replace ret with null.
            var isConverged = CheckIfUserHandStable2(ref ret);

            switch (_currentState)
            {
                case AutoSnapState.Standby:
                    // Entering WaitForAutoSnap records the start time and sets the flag to 1. The
                    // start event is raised only when auto-snap is enabled.
                    if (isConverged)
                    {
                       _currentState = AutoSnapState.WaitForAutoSnap;
                        _autoSnapStartTime = DateTime.Now;
                        IsPreparingForAutoSnap = 1;
                        if (AutoSnapEnabled)
                        {
                            _onStartPrepareAutoSnap?.Invoke(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        IsPreparingForAutoSnap = 0;
                    }
                    break;
                case AutoSnapState.WaitForAutoSnap:
                    // A snap is requested only after convergence has held for more than 1500 ms.
                    // If convergence holds for less time, the state stays in WaitForAutoSnap. If
                    // it is lost, the state drops back to Standby.
                    if (isConverged && (DateTime.Now - _autoSnapStartTime) > TimeSpan.FromMilliseconds(1500))
                    {
                        _currentState = AutoSnapState.OnAutoSnap;
                        if (AutoSnapEnabled)
                        {
                            _onRequestAutoSnap?.Invoke(this, EventArgs.Empty);
                        }

                    }
                    else if (!isConverged)
                    {
                        _currentState = AutoSnapState.Standby;
                        IsPreparingForAutoSnap = 0;
                         _onStopPrepareAutoSnap?.Invoke(this, EventArgs.Empty);
                    }
                    break;
                case AutoSnapState.OnAutoSnap:
                    // OnAutoSnap persists until StartCoolDown, Clear or AutoSnapEnabled changes
                    // the state.
                    IsPreparingForAutoSnap = 1;
                    break;
                case AutoSnapState.CoolDown:
                    IsPreparingForAutoSnap = 0;
                     // The stop event is raised on every poll made during cool-down.
                     _onStopPrepareAutoSnap?.Invoke(this, EventArgs.Empty);
                    break;
                case AutoSnapState.ShutDown:
                    // The flag values written in this switch are 0 for not preparing, 1 for
                    // preparing or snapping, and 2 for shut down.
                    IsPreparingForAutoSnap = 2;
                    break;
            }
            return ret;
        }

        enum AutoSnapState
        {
            Standby,
            WaitForAutoSnap,
            OnAutoSnap,
            CoolDown,
            ShutDown,
        }

        /// <summary>
        /// Builds a point list for each corner with x divided by the preview width and y divided by
        /// the preview height. It averages the list with one outlier tolerated and scales the
        /// average back to pixels. If any corner's samples disagree, it returns false and sets
        /// result to null.
        /// </summary>
        bool CheckIfUserHandStable2(ref int[] result)
        {
            var width = PreviewWidth.HasValue ? PreviewWidth.Value : 0;
            var height = PreviewHeight.HasValue ? PreviewHeight.Value : 0;
            if (!PreviewWidth.HasValue || !PreviewHeight.HasValue)
            {
                result = null;
                return false;
            }
            for (var i = 0; i < 4; i++)
            {
                var ptList = new List<Point>(_sampleQueue.Count);
                for (var k = 0; k < _sampleQueue.Count; k++)
                {
                    ptList.Add(new Point((float)_sampleQueue.ElementAt(k).Quads[i * 2] / width,
                        (float)_sampleQueue.ElementAt(k).Quads[i * 2 + 1] / height));
                }
                // Null means the samples still disagree after the single worst outlier is removed.
                var pt = Point.GetAverageWithoutAbnormal(ptList);
                if (pt == null)
                {
                    result = null;
                    return false;
                }
                result[i * 2] = (int)(pt.Width * width);
                result[i * 2 + 1] = (int)(pt.Height * height);
            }
            return true;
        }

        public int IsPreparingForAutoSnap { get; set; }

        /// <summary>
        /// Returns -1 for a malformed array. Otherwise it computes the shoelace area. For example,
        /// (0,0),(10,0),(10,10),(0,10) sums to 0+100+100+0 = 200, which gives 100. The halving uses
        /// integer division before Math.Abs, so the winding direction does not matter.
        /// </summary>
        public int GetSize(int[] quads)
        {
            if (quads == null || quads.Length != 8)
            {
                return -1;
            }
            int result = 0;
            for (int i = 0; i < quads.Length / 2; i++)
            {
                result += quads[2 * i] * quads[2 * ((i + 1) % (quads.Length / 2)) + 1] - quads[2 * i + 1] * quads[2 * ((i + 1) % (quads.Length / 2))];
            }
            return Math.Abs(result / 2);
        }

        /// <summary>
        /// result[i] is the interior angle in radians (0 to π) at corner i+1. It is taken from the
        /// edge back to corner i and the edge forward to corner i+2, and indices wrap modulo 8.
        /// </summary>
        double[] CheckForAngles(int[] quads)
        {
            var result = new double[4];
            for (int i = 0; i < 4; i++)
            {
                var vector0 = new[] { quads[i * 2] - quads[((i + 1) * 2) % quads.Length], quads[i * 2 + 1] - quads[((i + 1) * 2) % quads.Length + 1] };
                var vector1 = new[]
                                  {
                                      quads[((i + 2) * 2) % quads.Length] - quads[((i + 1) * 2) % quads.Length],
                                      quads[((i + 2) * 2) % quads.Length + 1] - quads[((i + 1) * 2) % quads.Length + 1]
                                  };
                var cosRev = vector0[0] * vector1[0] + vector0[1] * vector1[1];
                var hyp = Math.Sqrt(vector0[0] * vector0[0] + vector0[1] * vector0[1]) *
                          Math.Sqrt(vector1[0] * vector1[0] + vector1[1] * vector1[1]);
                var angle0 = Math.Acos(cosRev / hyp);
                result[i] = angle0;
            }
            return result;
        }

        /// <summary>
        /// Empties the queue and resets the wait timer. The state returns to Standby unless it is
        /// in CoolDown or auto-snap is disabled.
        /// </summary>
        public void Clear()
        {
            _sampleQueue.Clear();
            _autoSnapStartTime = DateTime.MinValue;
            if (_currentState != AutoSnapState.CoolDown && AutoSnapEnabled)
            {
                _currentState = AutoSnapState.Standby;
            }

        }

        /// <summary>
        /// Restarts the 3000 ms clock and empties the queue, so the queue must refill before
        /// Standby is reached. ShutDown is left as it is.
        /// </summary>
        public void StartCoolDown()
        {
            if (_currentState != AutoSnapState.ShutDown)
            {
                _currentState = AutoSnapState.CoolDown;
            }
            _initTime = DateTime.Now;
            Clear();
        }

        /// <summary>
        /// Holds one corner in preview-normalised coordinates. Width is x/width and Height is
        /// y/height.
        /// </summary>
        class Point
        {
            public float Width;
            public float Height;

            /// <summary>
            /// Maximum L1 distance in normalised units, for example 0.03 in x plus 0.02 in y.
            /// </summary>
            const float threshold = 0.05f;

            public Point(float width, float height)
            {
                Width = width;
                Height = height;
            }

            /// <summary>
            /// Manhattan (L1) distance between two points.
            /// </summary>
            public float Compare(Point other)
            {
                return Math.Abs(other.Width - Width) + Math.Abs(other.Height - Height);
            }

            public static Point GetAverage(IEnumerable<Point> ptList)
            {
                float x = 0, y = 0;
                foreach (var pt in ptList)
                {
                    x += pt.Width;
                    y += pt.Height;
                }
                return new Point(x / ptList.Count(), y / ptList.Count());
            }

            /// <summary>
            /// Finds the single point farthest from the mean that lies beyond the threshold and
            /// removes its share of the mean. It returns null if any remaining point is still
            /// beyond the threshold. For example, x values 0.5,0.5,0.5,0.5,0.7 have a mean of 0.54.
            /// The 0.7 is the outlier because 0.16 &gt; 0.05, the corrected mean is (2.7-0.7)/4 =
            /// 0.5, and that value is returned.
            /// </summary>
            public static Point GetAverageWithoutAbnormal(IEnumerable<Point> ptList)
            {
                Point exception = null;
                float maxDiff = 0;
                var avg = GetAverage(ptList);
                foreach (var pt in ptList)
                {
                    var diff = pt.Compare(avg);
                    if (diff > threshold && diff > maxDiff)
                    {
                        exception = pt;
                        maxDiff = diff;
                    }
                }
                if (exception == null)
                {
                    return avg;
                }
                // Computes (mean*n - outlier)/(n-1), the mean of the other n-1 points.
                var acorrectAvg = new Point((avg.Width * ptList.Count() - exception.Width) / (ptList.Count() - 1),
                    (avg.Height * ptList.Count() - exception.Height) / (ptList.Count() - 1));
                maxDiff = 0;
                foreach (var pt in ptList)
                {
                    // Reference comparison, so only the excluded instance is skipped.
                    if (pt != exception)
                    {
                        var diff = pt.Compare(acorrectAvg);
                        if (diff > threshold && diff > maxDiff)
                        {
                            return null;
                        }
                    }
                }
                return acorrectAvg;
            }
        }
        /// <summary>
        /// One queued sample. InsertedTime is in milliseconds since _initTime.
        /// </summary>
        internal class QuadsWithTimeStamp
        {
            public int[] Quads;
            public double InsertedTime;
        }
    }
}
