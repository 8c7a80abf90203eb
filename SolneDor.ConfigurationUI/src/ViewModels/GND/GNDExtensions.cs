/*
 * Maps port entities to view models and back. One Convert creates a view model for each entity,
 * fills it with FromTrigger and subscribes the given handler to it. The other returns ToTrigger
 * results, and with onlyNewOrChanged it keeps only view models flagged IsNew or IsChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.GND
{
    public static class GNDExtensions
    {
        public static IEnumerable<T> Convert<TPort, T>(this IEnumerable<TPort> rts, PropertyChangedEventHandler onChange) where TPort : SolneDor.BusinessLogic.HeavyweightEntity, IGNDPort, new() where T : GNDPortViewModel<TPort>, new()
        {
            // Runs lazily, so enumerating the result twice builds fresh view models and subscribes
            // onChange to them again.
            foreach (var rt in rts)
            {
                var rtw = new T();
                rtw.FromTrigger(rt);
                rtw.PropertyChanged += onChange;
                yield return rtw;
            }
        }

        public static IEnumerable<TPort> Convert<T, TPort>(this IEnumerable<T> rtws, bool onlyNewOrChanged) where T : GNDPortViewModel<TPort> where TPort : SolneDor.BusinessLogic.HeavyweightEntity, IGNDPort, new()
        {
            return rtws.Where(rtw => !onlyNewOrChanged || rtw.IsNew || rtw.IsChanged).Select(rtw => rtw.ToTrigger());
        }
    }
}
