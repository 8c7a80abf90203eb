/*
 * Reads and writes one long setting across all video sources of a multi-source configuration,
 * using getter and setter delegates supplied by the caller.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
    internal class MultiConfigHelper
    {
        private readonly IMultiVideoSourceConfiguration _configuration;

        internal MultiConfigHelper(IMultiVideoSourceConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// The first source's value is the reference, so at least one source is required. If any
        /// source differs, for example 10 and 20, the result is 0 and marked undefined, with no
        /// bounds check. If all agree, for example all 10, it holds 10 and is checked against
        /// bounds under the calling member's name.
        /// </summary>
        internal MultiConfigEx<long> GetValue(Func<VideoSourceEntity, long> getValue, [CallerMemberName] string memberName = "")
        {
            MultiConfigEx<long> returnValue = new MultiConfigEx<long>(_configuration.IsMultiConfig, true, getValue(_configuration.VideoSources[0])) { MinValue = 0, MaxValue = long.MaxValue };
            if (_configuration.VideoSources.Any(videoSourceEntity => getValue(videoSourceEntity) != returnValue.Value))
            {
                returnValue.Value = returnValue.MinValue;
                returnValue.IsUndefined = true;
                return returnValue;
            }

            MultiVideoSourceConfigurationImpl.CheckBounds(memberName, returnValue);
            return returnValue;

        }

        /// <summary>
        /// Undefined or unavailable values are not written. Otherwise either the value goes to
        /// every source, with negatives raised to 0, or each source gets back the value of the
        /// original source at the same position. The second case needs at least as many originals
        /// as sources.
        /// </summary>
        internal void SetValue(MultiConfigEx<long> value, Action<VideoSourceEntity, long> setValue, Func<VideoSourceEntity, long> getValue)
        {
            if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
            {
                foreach (var videoSource in _configuration.VideoSources)
                {
                    setValue(videoSource, value.Value < 0 ? 0 : value.Value);
                }
            }
            else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
            {
                int index = 0;

                foreach (var videoSource in _configuration.VideoSources)
                {
                    setValue(videoSource, getValue(_configuration.OriginalVideoSources[index]));
                    index++;
                }
            }
        }
    }
}
