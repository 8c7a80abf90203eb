/*
 * Extension methods for ObservableCollection<T> that search, sort, append and synchronize its
 * items. Every change goes through Clear, Add or Remove one item at a time, so observers get one
 * notification per item rather than a single batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SolneDor.Base
{
    public static class ObservableCollectionExtensions
    {

        public static bool Exists<T>(this ObservableCollection<T> observableCollection, Predicate<T> match)
        {
            // The collection is copied to a List so List.Exists can be reused, and the check stops
            // at the first match.
            return observableCollection.ToList().Exists(match);
        }

        public static void Sort<T>(this ObservableCollection<T> observableCollection, Func<T, T, int> sort)
        {
            var list = observableCollection.ToList();

            // List.Sort is not stable, so items that compare as equal may come back in a different
            // order.
            list.Sort((e1, e2) => sort(e1, e2));

            // Observers see a reset followed by one add for each element in sorted order.
            observableCollection.ClearAndAddRange(list);
        }

        public static T Find<T>(this ObservableCollection<T> observableCollection, Predicate<T> match)
        {
            foreach (T t in observableCollection)
            {

                if (match(t))
                {
                    return t;
                }
            }

            // With no match this returns default(T), so a stored null or default value cannot be
            // told apart from not found.
            return default(T);
        }

        public static ObservableCollection<T> FindAll<T>(this ObservableCollection<T> observableCollection, Predicate<T> match)
        {
            var oc = new ObservableCollection<T>();
            foreach (T t in observableCollection)
            {

                if (match(t))
                {
                    oc.Add(t);
                }
            }

            return oc;
        }

        public static void AddRange<T>(this ObservableCollection<T> observableCollection, IEnumerable<T> collection)
        {
            foreach (T value in collection)
            {
                observableCollection.Add(value);
            }
        }

        public static void ClearAndAddRange<T>(this ObservableCollection<T> observableCollection, IEnumerable<T> collection)
        {
            observableCollection.Clear();
            observableCollection.AddRange(collection);
        }

        public static void UpdateRange<T>(this ObservableCollection<T> observableCollection, IEnumerable<T> collection)
        {
            // Materializing the input once keeps the Contains checks and the second loop from
            // enumerating a lazy sequence again and again.
            collection = collection.ToList();
            var itemsToBeRemoved = new List<T>();
            foreach (T t in observableCollection)
            {

                if (!collection.Contains(t))
                {
                    itemsToBeRemoved.Add(t);
                }
            }
            // Removal waits until after the loop because changing the collection while it is being
            // enumerated would throw. For example, {A,B,C} updated with {B,D} removes A and C,
            // then adds D, giving {B,D}.
            itemsToBeRemoved.ForEach(x => observableCollection.Remove(x));

            foreach (T value in collection)
            {
                if (!observableCollection.Contains(value))
                {
                    observableCollection.Add(value);
                }
            }
        }
    }
}
