/*
 * Presents one value shared by several sources as a single MultiConfigEx, and writes an edited
 * value back to those sources. The getter reads each source through Getter, offers the intersected
 * supported values and marks the result undefined when sources disagree. The setter writes either
 * the new value or each original source's value. Sources and OriginalSources are re-evaluated on
 * every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic
{
    public class MultiConfigExGenerator<TSource, TElement> where TElement : IEquatable<TElement>
    {
        private MultiDeviceConfiguration Container;
        private Func<IEnumerable<TElement>> IntersectedSupportedValues;
        private Func<bool> IsMultiConfig;
        private Func<IEnumerable<TSource>> Sources;
        private Func<IEnumerable<TSource>> OriginalSources;
        private Func<TSource, TElement> Getter;
        private Action<TSource, TElement> Setter;
        /// <summary>
        /// Builds the placeholder value shown when sources hold differing values.
        /// </summary>
        private Func<TSource, TElement> UndefinedElement;
        /// <summary>
        /// When true, a single-config value outside the supported list is replaced on read by the
        /// first supported value.
        /// </summary>
        private bool IsRequired;

        public MultiConfigExGenerator(MultiConfigExGeneratorConfig<TSource> config, Func<TSource, TElement> Getter, Action<TSource, TElement> Setter, Func<IEnumerable<TElement>> IntersectedSupportedValues, Func<TSource, TElement> UndefinedElement, Boolean IsRequired = false) :
            this(config.Container, config.IsMultiConfig, config.Sources, config.OriginalSources, Getter, Setter, IntersectedSupportedValues, UndefinedElement, IsRequired) 
        {
        }

        public MultiConfigExGenerator(MultiDeviceConfiguration Container, Func<Boolean> IsMultiConfig, Func<IEnumerable<TSource>> Sources, Func<IEnumerable<TSource>> OriginalSources, Func<TSource, TElement> Getter, Action<TSource, TElement> Setter, Func<IEnumerable<TElement>> IntersectedSupportedValues, Func<TSource, TElement> UndefinedElement, bool IsRequired = false)
        {
            this.Container = Container;
            this.IsMultiConfig = IsMultiConfig;
            this.Sources = Sources;
            this.OriginalSources = OriginalSources;
            this.Getter = Getter;
            this.Setter = Setter;
            this.IntersectedSupportedValues = IntersectedSupportedValues;
            this.UndefinedElement = UndefinedElement;
            this.IsRequired = IsRequired;
        }

        public MultiConfigEx<TElement> MultiConfig
        {
            get
            {
                // First() throws on an empty sequence, so at least one source is required.
                var arr = Sources().ToArray();
                MultiConfigEx<TElement> result = new MultiConfigEx<TElement>(IsMultiConfig(), true, Getter(arr.First()));
                result.SupportedValues = IntersectedSupportedValues().ToList();
                if (!result.SupportedValues.Any())
                {
                    result.IsAvailable = false;
                } 
  

                // GroupBy keys give the distinct values: sources holding A, A, B yield keys A and
                // B, and B differs from the first source's A, so the result becomes undefined.
                var elements = arr.GroupBy(Getter).Select(g => g.Key).ToArray();
                if (elements.Any(v => !v.Equals(result.Value)))
                {
                    result.IsUndefined = true;
                    var undef = UndefinedElement(arr.First());
                    // The placeholder is added to SupportedValues so that the displayed Value is
                    // one of the offered choices.
                    result.SupportedValues.Add(undef);
                    result.Value = undef;
                }



                // IsAvailable guarantees SupportedValues is non-empty, so FirstOrDefault below
                // returns a real entry.
                if (IsRequired && !result.IsMultiConfig && result.IsAvailable &&  !result.SupportedValues.Contains(result.Value))
                {
                    var notEditedDefault = result.SupportedValues.FirstOrDefault();
                    // ModifiedOnLoad is set only when the value actually changes.
                    if (!result.Value.Equals(notEditedDefault)) {
                        result.Value = notEditedDefault;
                        Container.ModifiedOnLoad = true;
                    }
                }

                return result;
            }
            set
            {
                // Unavailable or undefined values leave every source untouched.
                if (value.IsAvailable && !value.IsUndefined)
                {
                    if (value.ChangeOnMultiConfig)
                    {
                        int i = 0;
                        foreach (var s in Sources())
                        {
                            Setter(s, value.Value);
                            i++;
                        }
                    }
                    else
                    {
                        int i = 0;
                        // Sources are paired with originals by position, so OriginalSources must
                        // yield at least as many items in matching order.
                        var origArr = OriginalSources().ToArray();
                        foreach (var s in Sources())
                        {
                            Setter(s, Getter(origArr[i]));
                            i++;
                        }
                    }
                }
            }
        }
    }
}
