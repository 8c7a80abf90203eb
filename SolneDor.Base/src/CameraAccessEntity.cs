/*
 * Models a time-limited camera access grant as an entity ID plus inclusive (start, stop) ranges.
 * Times are compared with the current time from an ITimeService, converted through TimeConversion.
 * The generic layer compiles, once per entity type, a delegate to that type's (long, ranges,
 * ITimeService) constructor so Create can build instances without reflection on each call.
 * CameraAccessEntityBy adds who issued the grant and for whom.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
    public abstract class CameraAccessEntity
    {
        private readonly ITimeService _timeService;

        protected CameraAccessEntity(long entityId, IEnumerable<Tuple<long, long>> ranges, ITimeService timeService)
        {
            // A null time service falls back to DefaultTimeService.
            _timeService = timeService ?? new DefaultTimeService();
            EntityId = entityId;
            Ranges = ranges;
        }

        public IEnumerable<Tuple<long, long>> Ranges { get; }
        public long EntityId { get; }

        public bool IsCurrentlyActive()
        {
            // Both ends are inclusive, and the current time is read again for each range.
            return Ranges.Any(range =>
            {
                var now = TimeConversion.DateTimeToLong(_timeService.Now);
                return range.Item1 <= now && range.Item2 >= now;
            });
        }

        public bool IsScheduled()
        {
            // A range starting exactly now counts as scheduled and also as active.
            return Ranges.Any(range => range.Item1 >= TimeConversion.DateTimeToLong(_timeService.Now));
        }

        /// <summary>
        /// Returns the earliest stop strictly after now, or long.MaxValue when there is none. For
        /// example, stops at now-5, now+3 and now+10 give now+3.
        /// </summary>
        public long GetOldestStopTimeInTheFuture()
        {
            long result = long.MaxValue;

            foreach (var currTuple in Ranges)
            {
                if (currTuple.Item2 > TimeConversion.DateTimeToLong(_timeService.Now)
                    && currTuple.Item2 < result)
                {
                    result = currTuple.Item2;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the earliest start strictly after now, or long.MaxValue when there is none.
        /// Unlike IsScheduled, a start equal to now is excluded.
        /// </summary>
        public long GetOldestStartTimeInTheFuture()
        {
            long result = long.MaxValue;

            foreach (var currTuple in Ranges)
            {
                if (currTuple.Item1 > TimeConversion.DateTimeToLong(_timeService.Now)
                    && currTuple.Item1 < result)
                {
                    result = currTuple.Item1;
                }
            }

            return result;
        }
    }

    public abstract class CameraAccessEntity<TEntity> : CameraAccessEntity
        where TEntity : CameraAccessEntity<TEntity>
    {
        private static readonly Func<long, IEnumerable<Tuple<long, long>>, ITimeService, TEntity> Ctor;

        /// <summary>
        /// Runs once per closed TEntity. GetConstructor finds only a public constructor with
        /// exactly (long, IEnumerable&lt;Tuple&lt;long,long&gt;&gt;, ITimeService). Without one,
        /// the InvalidOperationException surfaces as a TypeInitializationException on first use of
        /// the type.
        /// </summary>
        static CameraAccessEntity()
        {
            var constructorInfo = typeof(TEntity).GetConstructor(new[] { typeof(long), typeof(IEnumerable<Tuple<long, long>>), typeof(ITimeService) });
            var arguments = new[]
            {
                System.Linq.Expressions.Expression.Parameter(typeof(long)),
                System.Linq.Expressions.Expression.Parameter(typeof(IEnumerable<Tuple<long, long>>)),
                System.Linq.Expressions.Expression.Parameter(typeof(ITimeService)),
            };

            Ctor = constructorInfo != null
                ? System.Linq.Expressions.Expression.Lambda<Func<long, IEnumerable<Tuple<long, long>>, ITimeService, TEntity>>(System.Linq.Expressions.Expression.New(constructorInfo, arguments), arguments).Compile()
                : throw new InvalidOperationException("No suitable constructor for " + typeof(TEntity).Name);
        }

        protected CameraAccessEntity(long entityId, IEnumerable<Tuple<long, long>> ranges, ITimeService timeService = null)
            : base(entityId, ranges, timeService) { }
        /// <summary>
        /// A null timeService reaches the base constructor, which substitutes DefaultTimeService.
        /// </summary>
        public static TEntity Create(long entityId, IEnumerable<Tuple<long, long>> ranges, ITimeService timeService = null)
        {
            return Ctor(entityId, ranges, timeService);
        }
    }

    public class CameraAccessEntityBy<TEntity> : CameraAccessEntity<TEntity>
        where TEntity : CameraAccessEntity<TEntity>
    {
        /// <summary>
        /// Passes no time service, so instances built through this constructor always use
        /// DefaultTimeService.
        /// </summary>
        public CameraAccessEntityBy(long id, long @for, long entityId, IEnumerable<Tuple<long, long>> ranges, long by, string bySecureId, string nameOfSecureId)
            : base(entityId, ranges)
        {
            Id = id;
            For = @for;
            By = by;
            BySecureId = bySecureId;
            NameOfSecureId = nameOfSecureId;
        }
        public long Id { get; }
        public long For { get; }
        public long By { get; }
        public string BySecureId { get; }
        public string NameOfSecureId { get; }
    }
}
