/*
 * Converts a tree of rule and operator images on a WPF canvas into data and back. Each image holds
 * a DragScenarioViewModel as DataContext, and the tree lives in those view models through
 * Children, Parent and HasParent. FireDirect validates the tree and flattens it into parallel
 * lists plus a token list of operators, parentheses and restrictions. GetSaveData flattens it into
 * CountingTemplates records, and ParseScenarioToComplex rebuilds images, lines and parent links
 * from saved data. Both walks start at the leaf from GetFirstElement and step with GetNextElement,
 * and the caller must add each returned view model to the visited collection.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ImageResources;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls
{
    /// <summary>
    /// Has no instance state: every member is static and the only shared field is the logger.
    /// </summary>
    public class ComplexScenarioManager
    {
        // Initialize logging
        static Logger Log = LoggerFactory.GetLogger(typeof(ComplexScenarioManager));

        #region public methods

        /// <summary>
        /// Fire a complex scenario.
        /// </summary>
        /// <param name="canvas">Canvas with scenario elements.</param>
        public static Tuple<Collection<long>, Collection<long>, Collection<DateTime>, Collection<DateTime>, List<int>, Collection<string>> FireDirect(Canvas canvas)
        {
            // Index i of channelID, ruleID, dateFrom, dateTo and intervall all describe the i-th
            // rule in walk order, while mathOperation is a separate token stream whose length need
            // not match.
            Collection<Image> collection = new Collection<Image>();
            Collection<long> channelID = new Collection<long>();
            Collection<long> ruleID = new Collection<long>();
            Collection<DateTime> dateFrom = new Collection<DateTime>();
            Collection<DateTime> dateTo = new Collection<DateTime>();
            List<int> intervall = new List<int>();
            Collection<string> mathOperation = new Collection<string>();
            int depth = 0;
            foreach (Object o in canvas.Children)
            {
                if (o.GetType() == typeof(Image))
                {
                    Image o2 = o as Image;
                    // Only images named by CreateMathOpBorder or CreateScenarioBorder take part;
                    // every other canvas child is ignored.
                    if (o2.Name.Contains("MathOp") || o2.Name.Contains("BorderScenario"))
                    {
                        collection.Add(o2);
                    }
                }
            }
            // Validation also writes StartTime and EndTime into each rule's OptionData, which the
            // walk below reads into dateFrom and dateTo, so it has to run first.
            if (ValidateComplexScenario(collection))
            {
                // The walk starts at a leaf rule, not at the root operator.
                DragScenarioViewModel firstElement = GetFirstElement(collection);
                Collection<DragScenarioViewModel> collection2 = new Collection<DragScenarioViewModel>();
                // A probe only: from a leaf with a parent it returns the first unvisited child of
                // that parent, whose Parent is the operator directly above the start leaf.
                // GetNextElement does not add to collection2, so the loop below repeats the same
                // step.
                Tuple<bool, DragScenarioViewModel, int> nextElement = GetNextElement(firstElement, collection2, depth);
                // A single rule has no Parent, so there is no root operator to read.
                DragScenarioViewModel dragScenarioViewModel = nextElement.Item2 != null && nextElement.Item2.Parent != null ? nextElement.Item2.Parent.DataContext as DragScenarioViewModel : null;

                // A non-AND root group gets an opening parenthesis, which the matching ")" closes
                // after its last child.
                if (dragScenarioViewModel != null && dragScenarioViewModel.SignValue != DragScenarioViewModel.MathSigns.AND)
                {
                    mathOperation.Add("(");
                }

                // Example: a + operator with leaves A and B yields tokens "(", "+", ")" and
                // channel lists [A, B]. The probe adds "(", A is not the last child so "+"
                // follows, and B is last so ")" follows. The climb then returns the operator with
                // found false, and the search from it finds nothing above.
                do
                {
                    // While siblings remain, firstElement stays the same leaf, and each call
                    // returns the next unvisited sibling because collection2 grows by one per
                    // pass.
                    nextElement = GetNextElement(firstElement, collection2, depth);

                    // This branch handles rules reached by descent; operators and the empty result
                    // after the root fall to the else branch.
                    if (nextElement.Item1 && nextElement.Item2 != null && nextElement.Item2.Channel != null)
                    {
                        channelID.Add(nextElement.Item2.Channel.ID);
                        ruleID.Add(nextElement.Item2.Rule.UniqueID);
                        dateFrom.Add(nextElement.Item2.OptionData.StartTime);
                        dateTo.Add(nextElement.Item2.OptionData.EndTime);
                        intervall.Add((int) nextElement.Item2.OptionData.SelectedIntervall);
                        if (nextElement.Item2.OptionData.AverageIsChecked)
                        {
                            mathOperation.Add("AVG");
                        }
                        // Sign index 0 means no restriction; otherwise the token is the sign text
                        // at that index followed by the number.
                        if (nextElement.Item2.OptionData.SelectedMathSign != 0 && nextElement.Item2.OptionData.MathNumber != string.Empty)
                        {
                            mathOperation.Add(nextElement.Item2.OptionData.MathSigns[nextElement.Item2.OptionData.SelectedMathSign] + nextElement.Item2.OptionData.MathNumber);
                            // The last entry of MathSigns with a non-empty second number replaces
                            // the token with a "Between a AND b" form.
                            if (nextElement.Item2.OptionData.SelectedMathSign == nextElement.Item2.OptionData.MathSigns.Count - 1 && nextElement.Item2.OptionData.MathSignCountBetween != string.Empty)
                            {
                                mathOperation[mathOperation.Count - 1] = "Between " + nextElement.Item2.OptionData.MathNumber + " AND " + nextElement.Item2.OptionData.MathSignCountBetween;
                            }
                        }
                        if (nextElement.Item2.HasParent)
                        {
                            dragScenarioViewModel = nextElement.Item2.Parent.DataContext as DragScenarioViewModel;
                            // Sibling order follows the parent's Children list, so "last" means
                            // the final tuple there, not a position on the canvas.
                            if (nextElement.Item2 != dragScenarioViewModel.Children.Last().Item1.DataContext as DragScenarioViewModel)
                            {
                                // The parent's operator symbol goes between siblings.
                                mathOperation.Add(GetMathSign(dragScenarioViewModel.SignValue));
                            }
                            else
                            {
                                if (dragScenarioViewModel.SignValue != DragScenarioViewModel.MathSigns.AND)
                                {
                                    // Closes the group opened for a non-AND operator; AND groups
                                    // never get parentheses here.
                                    mathOperation.Add(")");
                                }
                                // After a group closes, the grandparent's symbol follows, joining
                                // this subtree to whatever comes next at the level above.
                                if (dragScenarioViewModel.HasParent)
                                {
                                    dragScenarioViewModel = dragScenarioViewModel.Parent.DataContext as DragScenarioViewModel;
                                    mathOperation.Add(GetMathSign(dragScenarioViewModel.SignValue));
                                }
                            }
                        }
                        // Marking the rule visited is what makes the next GetNextElement call move
                        // past it.
                        collection2.Add(nextElement.Item2);
                    }
                    else
                    {
                        // Reached when the search found no rule: either an operator whose children
                        // are all visited, or null at the top. With a single element there is no
                        // parent, so the first call already returns null and the lone rule is
                        // recorded from firstElement here.
                        if (collection.Count == 1)
                        {
                            channelID.Add(firstElement.Channel.ID);
                            ruleID.Add(firstElement.Rule.UniqueID);
                            dateFrom.Add(firstElement.OptionData.StartTime);
                            dateTo.Add(firstElement.OptionData.EndTime);
                            intervall.Add((int)firstElement.OptionData.SelectedIntervall);
                            if (firstElement.OptionData.AverageIsChecked)
                            {
                                mathOperation.Add("AVG");
                            }
                            if (firstElement.OptionData.SelectedMathSign != 0 && firstElement.OptionData.MathNumber != string.Empty)
                            {
                                mathOperation.Add(firstElement.OptionData.MathSigns[firstElement.OptionData.SelectedMathSign] + firstElement.OptionData.MathNumber);
                                if (firstElement.OptionData.SelectedMathSign == firstElement.OptionData.MathSigns.Count - 1 && firstElement.OptionData.MathSignCountBetween != string.Empty)
                                {
                                    mathOperation[mathOperation.Count - 1] = "Between " + firstElement.OptionData.MathNumber + " AND " + firstElement.OptionData.MathSignCountBetween;
                                }
                            }
                        }
                        // When climbing onto an unvisited +, - or * operator and the last token
                        // holds no parenthesis, '(' is appended to that token. Tokens such as "&("
                        // come from this, and the check after the loop looks for them.
                        if (!collection2.Contains(nextElement.Item2) && nextElement.Item2 != null && nextElement.Item2.SignValue != DragScenarioViewModel.MathSigns.NONE && nextElement.Item2.SignValue != DragScenarioViewModel.MathSigns.AND
                            && !mathOperation.Last().Contains("(") && !mathOperation.Last().Contains(")"))
                        {
                            mathOperation[mathOperation.Count - 1] = mathOperation[mathOperation.Count - 1] + '(';
                        }
                        // Marks the operator visited so the search from it climbs further instead
                        // of returning it again.
                        if (nextElement.Item2 != null && !collection2.Contains(nextElement.Item2))
                        {
                            collection2.Add(nextElement.Item2);
                        }
                        // The next search starts from the returned operator; null, returned once
                        // the root has no parent, ends the loop.
                        firstElement = nextElement.Item2;
                    }
                }
                while (firstElement != null);

                // With more than one element, the final token is dropped unless it contains ')' or
                // '&'.
                if (collection.Count > 1 && !mathOperation.Last().Contains(')') && !mathOperation.Last().Contains('&'))
                {
                    mathOperation.RemoveAt(mathOperation.Count - 1);
                }

                // Contains compares whole tokens, so this rejects a scenario that has an "&("
                // token together with any plain +, - or * token.
                if (mathOperation.Contains("&(") && (mathOperation.Contains("+") || mathOperation.Contains("-") || mathOperation.Contains("*")))
                {
                    VmsDialogs.ShowInfo(TextResources.Resource1.CountingComplex_InvalidScenario, TextResources.Resource1.Counting_ComplexScenario);
                    // Only channelID is emptied; the other lists keep their values, so callers
                    // must go by channelID to detect the rejection.
                    channelID = new Collection<long>();
                }
            }
            else
            {
                // On a failed validation all six lists are returned empty.
                VmsDialogs.ShowInfo(TextResources.Resource1.CountingComplex_InvalidScenario, string.Empty);
            }
            return new Tuple<Collection<long>, Collection<long>, Collection<DateTime>, Collection<DateTime>, List<int>, Collection<string>>(channelID, ruleID, dateFrom, dateTo, intervall, mathOperation);
        }

        /// <summary>
        /// Entries are read by index i from parallel lists in data. An operator can only adopt
        /// entries that come before it, so the order must list children before their operator, as
        /// GetSaveData writes it. Returns the images and connector lines, or null as soon as a
        /// saved rule cannot be found.
        /// </summary>
        public static Collection<UIElement> ParseScenarioToComplex(NewScenarioViewModel data, IEntityAgent entAgent)
        {
            Collection<UIElement> returnCollection = new Collection<UIElement>();
            // Each created element is paired with its saved depth. collectionToCheck holds
            // elements already attached to an operator, so each gets at most one parent.
            Collection<Tuple<int, UIElement>> mainBorderCollection = new Collection<Tuple<int, UIElement>>();
            Collection<UIElement> collectionToCheck = new Collection<UIElement>();

            string errorMessage = string.Empty;

            for (int i = 0; i < data.MultipleChannelID.Count; i++)
            {
                // A channel ID of -1 marks an operator entry; any other value is a rule entry.
                if (data.MultipleChannelID[i] != -1)
                {
                    LightweightEntity channel = null;
                    channel = entAgent.GetLightweightEntity(data.MultipleChannelID[i]);
                    // If the analysis lookup does not return Error.OK, the entry is skipped with
                    // no element and no message.
                    var va = entAgent.GetHeavyweightEntityByID<VideoAnalysis>(channel.ID);

                    VideoAnalysisRuleOV6 rule = null;
                    if (va.Result == Error.OK)
                    {
                        // There is no break, so if several rules share the unique ID the last one
                        // wins.
                        foreach (VideoAnalysisRuleOV6 v in va.ReturnValue.Rules)
                        {
                            if (v.UniqueID == data.MultipleRuleID[i])
                            {
                                rule = v;
                            }
                        }

                        if (rule != null)
                        {
                            DragScenarioViewModel newVmOv = new DragScenarioViewModel(DragScenarioViewModel.MathSigns.NONE);

                            newVmOv.Channel = channel;
                            newVmOv.Rule = rule;
                            newVmOv.OptionData = new ComplexOptionsViewModel(entAgent.InstallationID);
                            // If an option list is shorter than MultipleChannelID, the indexer
                            // throws here. The failure is logged with every list's count, and the
                            // element is still built with the options set before the failure.
                            try
                            {
                                newVmOv.OptionData.AverageIsChecked = data.MultipleAverage[i];
                                newVmOv.OptionData.MathNumber = data.MultipleSelMathNumber[i];
                                newVmOv.OptionData.MathSignCountBetween = data.MultipleSelMathNumberBetween[i];
                                newVmOv.OptionData.SelectedIntervall = data.SelectedIntervall;
                                newVmOv.OptionData.SelectedMathSign = data.MultipleSelMathSign[i];
                                newVmOv.OptionData.SelectedNumberIndex = data.MultipleSelNumber[i];
                                newVmOv.OptionData.SelectedPeriod = data.MultipleSelPeriod[i];
                                newVmOv.OptionData.SelectedRule = rule;
                                newVmOv.OptionData.SelectedTimeTemplate = data.MultipleSelTime[i];
                            }
                            catch (Exception e)
                            {
                                VmsDialogs.ShowInfo(TextResources.Resource1.ComplexScenarioManager_ErrorWhileParsing, string.Empty);
                                Log.Info("ParseScenarioToComplex", "Error while parsing complex scenario.");
                                Log.Info("ParseScenarioToComplex", e.Message.ToString());
                                Log.Info("ParseScenarioToComplex", e.StackTrace.ToString());
                                Log.Info("ParseScenarioToComplex", "Count of average is " + data.MultipleAverage.Count.ToString());
                                Log.Info("ParseScenarioToComplex", "Count of math number is " + data.MultipleSelMathNumber.Count.ToString());
                                Log.Info("ParseScenarioToComplex", "Count of math number between is " + data.MultipleSelMathNumberBetween.Count.ToString());
                                Log.Info("ParseScenarioToComplex", "Count of math sign is " + data.MultipleSelMathSign.Count.ToString());
                                Log.Info("ParseScenarioToComplex", "Count of selected number is " + data.MultipleSelNumber.Count.ToString());
                                Log.Info("ParseScenarioToComplex", "Count of selected period is " + data.MultipleSelPeriod.Count.ToString());
                                Log.Info("ParseScenarioToComplex", "Count of selected time is " + data.MultipleSelTime.Count.ToString());
                            }

                            // The label is not placed on the canvas by this method; it serves as
                            // the width source for the binding below.
                            Label label = new Label();
                            label.Content = rule.RuleName;
                            label.Foreground = Brushes.White;
                            newVmOv.Label = label;
                            Image element = CreateScenarioBorder(rule.RuleName);
                            element.DataContext = newVmOv;

                            Binding binding = new Binding();
                            binding.Path = new PropertyPath("ActualWidth");
                            binding.Source = newVmOv.Label;
                            binding.Converter = new ExtendedWidthConverter();
                            binding.ConverterParameter = 10;
                            // The image width follows the label's ActualWidth through
                            // ExtendedWidthConverter with parameter 10, so it resizes with the
                            // rule name.
                            element.SetBinding(Image.WidthProperty, binding);

                            returnCollection.Add(element);
                            // A rule's CombSign is "." plus its depth, so the text after the '.'
                            // is the depth, e.g. ".1" gives 1.
                            mainBorderCollection.Add(new Tuple<int, UIElement>(Convert.ToInt32(data.MultipleCombSigns[i].Split('.')[1]), returnCollection.Last()));
                        }
                        else
                        {
                            VmsDialogs.ShowError(TextResources.Resource1.ComplexScenario_RuleDeleted, "", Error.Unknown);
                            // A rule deleted since saving aborts the whole parse, so no partial
                            // set of elements is returned.
                            return null;
                        }
                    }
                }
                else
                {
                    // The sign is the text before the first '.', e.g. "+.2" gives PLUS.
                    DragScenarioViewModel newVmMo = new DragScenarioViewModel(GetMathSign(data.MultipleCombSigns[i]));
                    int depth = 0;
                    try
                    {
                        // If the depth cannot be read, depth stays 0, and the loop below only
                        // attaches elements of depth -1.
                        depth = Convert.ToInt32(data.MultipleCombSigns[i].Split('.')[1]);
                    }
                    catch
                    {
                        // ignored
                    }
                    // Attaches every earlier unattached element whose depth is exactly one less.
                    // For example, ".1", ".1", "+.2" gives the plus operator both rules, and a
                    // later "&.3" would adopt the plus operator and any other unattached depth-2
                    // entry.
                    foreach (Tuple<int, UIElement> element in mainBorderCollection)
                    {
                        int deptElement = element.Item1;
                        if (depth - 1 == deptElement && !collectionToCheck.Contains(element.Item2))
                        {
                            // Only X2 is set, so the connector is a horizontal 2-pixel black
                            // segment 20 units long from its own origin.
                            Line line = new Line();
                            line.StrokeThickness = 2;
                            line.Stroke = Brushes.Black;
                            line.X2 = 20;
                            returnCollection.Add(line);
                            newVmMo.Children.Add(new Tuple<Image, Line>(element.Item2 as Image, line));
                            collectionToCheck.Add(element.Item2 as Image);
                        }
                    }
                    // The operator image is chosen from the characters in the full CombSign text.
                    Image mathBorder = CreateMathOpBorder(data.MultipleCombSigns[i]);
                    foreach (Tuple<Image, Line> tuple in newVmMo.Children)
                    {
                        // Sets the back-links that FireDirect, GetNextElement and
                        // ValidateComplexScenario follow; HasParent is checked before Parent is
                        // read.
                        DragScenarioViewModel temp = tuple.Item1.DataContext as DragScenarioViewModel;
                        temp.Parent = mathBorder;
                        temp.ParentLine = tuple.Item2;
                        temp.HasParent = true;
                    }
                    newVmMo.HasChildren = true;
                    mathBorder.DataContext = newVmMo;
                    returnCollection.Add(mathBorder);
                    try
                    {
                        // Registering the operator lets a later operator one depth higher adopt
                        // it; if the depth cannot be read, it is not registered and stays a root.
                        mainBorderCollection.Add(new Tuple<int, UIElement>(Convert.ToInt32(data.MultipleCombSigns[i].Split('.')[1]), returnCollection.Last()));
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            return returnCollection;
        }

        /// <summary>
        /// Produces one template per element in visit order, so rules come before the operator that
        /// joins them.
        /// </summary>
        public static Collection<SolneDor.Base.CountingTemplates> GetSaveData(Canvas canvas)
        {
            Collection<Image> collection = new Collection<Image>();
            Collection<SolneDor.Base.CountingTemplates> saveData = new Collection<Base.CountingTemplates>();
            // The first leaf is saved with depth 1, and depths of other elements are relative to
            // it.
            int depth = 1;

            foreach (Object o in canvas.Children)
            {
                if (o.GetType() == typeof(Image))
                {
                    Image o2 = o as Image;
                    if (o2.Name.Contains("MathOp") || o2.Name.Contains("BorderScenario"))
                    {
                        collection.Add(o2);
                    }
                }
            }
            DragScenarioViewModel firstElement = GetFirstElement(collection);
            Collection<DragScenarioViewModel> collection2 = new Collection<DragScenarioViewModel>();
            // The seed tuple makes the first pass save firstElement itself before any search.
            Tuple<bool, DragScenarioViewModel, int> nextElement = new Tuple<bool, DragScenarioViewModel, int>(false, firstElement, depth);

            do
            {
                SolneDor.Base.CountingTemplates temp = CreateTemplate(nextElement.Item2, nextElement.Item3);
                saveData.Add(temp);
                collection2.Add(nextElement.Item2);
                // The returned depth carries forward: +1 for each climb, -1 for each level
                // descended. A plus operator over leaves A and B saves ".1", ".1", "+.2".
                nextElement = GetNextElement(firstElement, collection2, nextElement.Item3);
                firstElement = nextElement.Item2;
            }
            while (firstElement != null);
            return saveData;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Builds a CountingTemplates record: a rule gets channel, rule and options with CombSign
        /// "." plus depth, and an operator gets only CombSign.
        /// </summary>
        private static SolneDor.Base.CountingTemplates CreateTemplate(DragScenarioViewModel data, int depth)
        {
            SolneDor.Base.CountingTemplates tempCountingTemplate = new SolneDor.Base.CountingTemplates();

            if (DragScenarioViewModel.MathSigns.NONE == data.SignValue)
            {
                tempCountingTemplate.ChannelID = data.Channel.ID;
                tempCountingTemplate.RuleID = data.Rule.UniqueID;
                tempCountingTemplate.CombSign = '.' + depth.ToString();

                if (data.OptionData != null)
                {
                    tempCountingTemplate.Average = data.OptionData.AverageIsChecked;
                    tempCountingTemplate.Intervall = (int) data.OptionData.SelectedIntervall;
                    tempCountingTemplate.Number = data.OptionData.SelectedNumberIndex;
                    // Period holds the selected period as text, or, for a fixed range, start and
                    // end converted by TimeConversion.DateTimeToLong and joined by '/'.
                    if (!data.OptionData.FixIsSelected)
                    {
                        tempCountingTemplate.Period = data.OptionData.SelectedPeriod.ToString();
                    }
                    else
                    {
                        tempCountingTemplate.Period = SolneDor.Base.TimeConversion.DateTimeToLong(data.OptionData.StartTime) + @"/" + SolneDor.Base.TimeConversion.DateTimeToLong(data.OptionData.EndTime);
                    }
                    tempCountingTemplate.RestrictionNumber = data.OptionData.MathNumber;
                    tempCountingTemplate.RestrictionNumberBetween = data.OptionData.MathSignCountBetween;
                    // The restriction sign is stored as its index in text form, not as the sign
                    // itself.
                    tempCountingTemplate.RestrictionSign = data.OptionData.SelectedMathSign.ToString();
                    tempCountingTemplate.TimeIntervall = data.OptionData.SelectedTimeTemplate.ToString();
                }
            }
            else
            {
                // An operator's CombSign is its symbol, a '.', and its depth, e.g. "*.3", the
                // format ParseScenarioToComplex splits.
                tempCountingTemplate.CombSign = GetMathSign(data.SignValue) + '.' + depth.ToString();
            }
            return tempCountingTemplate;
        }

        private static Image CreateScenarioBorder(string name)
        {
            // The name "BorderScenario" is what FireDirect and GetSaveData filter on. Height is
            // fixed at 30, and ParseScenarioToComplex binds the width.
            Image image = new Image
            {
                Source = ImageSources.CountingBlank,
                Name = "BorderScenario",
                Stretch = Stretch.Fill,
                Height = 30
            };
            return image;
        }

        private static Image CreateMathOpBorder(string mathSign)
        {
            Image image = new Image();
            // The first matching character decides, checked in the order '+', '-', '*'. '&', or
            // text with none of these, gets the AND image.
            if (mathSign.Contains('+'))
            {
                image.Source = ImageSources.CountingPlus;
                image.Name = "MathOpPlus";
            }
            else if (mathSign.Contains('-'))
            {
                image.Source = ImageSources.CountingMinus;
                image.Name = "MathOpMinus";
            }
            else if (mathSign.Contains('*'))
            {
                image.Source = ImageSources.CountingMulti;
                image.Name = "MathOpMul";
            }
            else
            {
                image.Source = ImageSources.CountingAnd;
                image.Name = "MathOpAnd";
            }
            return image;
        }

        private static string GetMathSign(DragScenarioViewModel.MathSigns mathSign)
        {
            // NONE, the value for rules, maps to an empty string.
            string returnMathSign = string.Empty;
            switch (mathSign)
            {
                case DragScenarioViewModel.MathSigns.PLUS:
                    returnMathSign = "+";
                    break;
                case DragScenarioViewModel.MathSigns.MINUS:
                    returnMathSign = "-";
                    break;
                case DragScenarioViewModel.MathSigns.MULTIPLICATION:
                    returnMathSign = "*";
                    break;
                case DragScenarioViewModel.MathSigns.AND:
                    returnMathSign = "&";
                    break;
                case DragScenarioViewModel.MathSigns.NONE:
                    break;
            }
            return returnMathSign;
        }

        private static DragScenarioViewModel.MathSigns GetMathSign(string mathSign)
        {
            DragScenarioViewModel.MathSigns returnMathSign = DragScenarioViewModel.MathSigns.NONE;
            // Only the text before the first '.' counts, so "&.3" gives AND; any unknown symbol
            // gives NONE.
            switch (mathSign.Split('.')[0])
            {
                case "+":
                    returnMathSign = DragScenarioViewModel.MathSigns.PLUS;
                    break;
                case "-":
                    returnMathSign = DragScenarioViewModel.MathSigns.MINUS;
                    break;
                case "*":
                    returnMathSign = DragScenarioViewModel.MathSigns.MULTIPLICATION;
                    break;
                case "&":
                    returnMathSign = DragScenarioViewModel.MathSigns.AND;
                    break;
            }
            return returnMathSign;
        }

        /// <summary>
        /// Checks math operations between OverWatchObjects. 
        /// If there is more then one MathOperation its validates if the time is the same in all OverWatchObjects
        /// </summary>
        /// <param name="collection">Collection of all ScenarioElements in the waggle</param>
        /// <returns>With valid scenario true  - else false</returns>
        public static bool ValidateComplexScenario(Collection<Image> collection)
        {
            // endFreeUpmath counts operators that have no parent. More than one means the canvas
            // holds separate trees.
            bool returnValue = true;
            int endFreeUpmath = 0;

            // Descends along first children to a rule, which sets the reference period and range.
            // A node that has neither children nor OptionData makes the scenario invalid.
            // collection.First() throws on an empty collection.
            DragScenarioViewModel currentVm = collection.First().DataContext as DragScenarioViewModel;
            do
            {
                if (currentVm.Children.Count != 0)
                {
                    currentVm = currentVm.Children.First().Item1.DataContext as DragScenarioViewModel;
                }
                else if (currentVm.OptionData == null)
                {
                    return false;
                }
            }
            while (currentVm.OptionData == null);
            // The first rule found by the descent sets the reference period and range for the
            // rules checked below.
            int intervall = currentVm.OptionData.SelectedPeriod;
            Tuple<DateTime, DateTime> dateTimes = SetDateTime(currentVm.OptionData.SelectedTimeTemplate, currentVm.OptionData.SelectedNumberIndex, currentVm.OptionData.SelectedPeriod);
            DateTime startTime = dateTimes.Item1;
            DateTime endTime = dateTimes.Item2;
            DragScenarioViewModel parentVm;
            foreach (Image image in collection)
            {
                currentVm = image.DataContext as DragScenarioViewModel;
                if (currentVm.Parent != null)
                {
                    parentVm = currentVm.Parent.DataContext as DragScenarioViewModel;
                    // A rule directly under an AND operator replaces the reference range with its
                    // own range. Rules joined by AND can therefore use different ranges from the
                    // rest.
                    if (currentVm.SignValue == DragScenarioViewModel.MathSigns.NONE && parentVm.SignValue == DragScenarioViewModel.MathSigns.AND)
                    {
                        dateTimes = SetDateTime(currentVm.OptionData.SelectedTimeTemplate, currentVm.OptionData.SelectedNumberIndex, currentVm.OptionData.SelectedPeriod);
                        startTime = dateTimes.Item1;
                        endTime = dateTimes.Item2;
                    }
                }

                if (currentVm.Channel != null)
                {
                    // These stored times are what FireDirect later copies into dateFrom and
                    // dateTo.
                    dateTimes = SetDateTime(currentVm.OptionData.SelectedTimeTemplate, currentVm.OptionData.SelectedNumberIndex, currentVm.OptionData.SelectedPeriod);
                    currentVm.OptionData.StartTime = dateTimes.Item1;
                    currentVm.OptionData.EndTime = dateTimes.Item2;
                    // When there is more than one element, a rule without a parent is not
                    // connected to any operator.
                    if (currentVm.HasParent == false && collection.Count > 1)
                    {
                        returnValue = false;
                        break;
                    }
                    else
                    {
                        // Every other rule must match the reference period and both ends of the
                        // reference range exactly.
                        if (!(intervall == currentVm.OptionData.SelectedPeriod && startTime == currentVm.OptionData.StartTime && endTime == currentVm.OptionData.EndTime))
                        {
                            returnValue = false;
                            break;
                        }
                    }
                }
                else
                {
                    // An operator needs at least two attached children to form a valid node.
                    if (currentVm.HasChildren == false || currentVm.Children.Count < 2)
                    {
                        returnValue = false;
                        break;
                    }
                    else
                    {
                        if (currentVm.HasParent == false)
                        {
                            endFreeUpmath++;
                            if (endFreeUpmath > 1)
                            {
                                returnValue = false;
                                break;
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Compute DateTime depending on selected timetemplate ID, selected MathNumer and selected period
        /// </summary>
        /// <param name="timeTemplate">TimeTemplate ID</param>
        /// <param name="mathNumer">Selected MathNumer</param>
        /// <param name="period">Selected period</param>
        private static Tuple<DateTime, DateTime> SetDateTime(int timeTemplate, int mathNumer, int period)
        {
            // With timeTemplate 0 the range ends at the current boundary of the period unit, and
            // with 1 it ends at the current minute. Any other template leaves both ends at the
            // default DateTime, and so does an unknown period under template 0.
            DateTime start = new DateTime();
            DateTime end = new DateTime();
            // Seconds and milliseconds are dropped, so calls within the same minute give equal
            // times.
            DateTime nowDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
            nowDateTime = nowDateTime.AddMilliseconds(-nowDateTime.Millisecond);
            nowDateTime = nowDateTime.AddSeconds(-nowDateTime.Second);

            if (timeTemplate == 0)
            {
                if (period == 0)
                {
                    // Example: at 14:37 with mathNumer 2, the range is 14:34 to 14:37.
                    end = nowDateTime;
                    nowDateTime = nowDateTime.AddMinutes(-(Convert.ToInt32(mathNumer + 1)));
                    start = nowDateTime;
                }
                else if (period == 1)
                {
                    // Example: at 14:37 with mathNumer 2, the end becomes 14:00 and the start
                    // 11:00.
                    nowDateTime = nowDateTime.AddMinutes(-nowDateTime.Minute);
                    start = nowDateTime.AddHours(-(Convert.ToInt32(mathNumer + 1)));
                    end = nowDateTime;
                }
                else if (period == 2)
                {
                    nowDateTime = nowDateTime.AddMinutes(-nowDateTime.Minute);
                    nowDateTime = nowDateTime.AddHours(-nowDateTime.Hour);
                    // The end is today's midnight, and the start is mathNumer + 1 days earlier.
                    start = nowDateTime.AddDays(-(Convert.ToInt32(mathNumer + 1)));
                    end = nowDateTime;
                }
                else if (period == 3)
                {
                    nowDateTime = nowDateTime.AddMinutes(-nowDateTime.Minute);
                    nowDateTime = nowDateTime.AddHours(-nowDateTime.Hour);
                    // Steps back to the latest Sunday midnight, today if it is Sunday. With
                    // mathNumer 0 the start is one day earlier, the Saturday midnight before.
                    while (nowDateTime.DayOfWeek != DayOfWeek.Sunday)
                    {
                        nowDateTime = nowDateTime.AddDays(-1);
                    }
                    start = nowDateTime.AddDays(-(Convert.ToInt32(mathNumer) * 7 + 1));
                    end = nowDateTime;
                }
                else if (period == 4)
                {
                    nowDateTime = nowDateTime.AddMinutes(-nowDateTime.Minute);
                    nowDateTime = nowDateTime.AddHours(-nowDateTime.Hour);
                    // The loop runs once, because subtracting the day number always lands on the
                    // last day of the previous month.
                    while (nowDateTime.Month == DateTime.Now.Month)
                    {
                        nowDateTime = nowDateTime.AddDays(-nowDateTime.Day);
                    }
                    end = nowDateTime;
                    // For example, with mathNumer 0 the end is the last day of February. AddDays(1)
                    // moves to March 1, then the start goes back one month to February 1.
                    nowDateTime = nowDateTime.AddDays(1);
                    start = nowDateTime.AddMonths(-(Convert.ToInt32(mathNumer + 1)));
                }
            }
            else if (timeTemplate == 1)
            {
                if (period == 0)
                {
                    // Rolling ranges count back mathNumer + 1 units from the current minute; weeks
                    // use mathNumer * 7 + 1 days, as in the aligned case.
                    start = nowDateTime.AddMinutes(-(Convert.ToInt32(mathNumer + 1)));
                }
                else if (period == 1)
                {
                    start = nowDateTime.AddHours(-(Convert.ToInt32(mathNumer + 1)));
                }
                else if (period == 2)
                {
                    start = nowDateTime.AddDays(-(Convert.ToInt32(mathNumer + 1)));
                }
                else if (period == 3)
                {
                    start = nowDateTime.AddDays(-((Convert.ToInt32(mathNumer)) * 7 + 1));
                }
                else if (period == 4)
                {
                    start = nowDateTime.AddMonths(-(Convert.ToInt32(mathNumer + 1)));
                }
                end = nowDateTime;
            }
            return new Tuple<DateTime, DateTime>(start, end);
        }

        /// <summary>
        /// Returns next ScenarioBorder
        /// </summary>
        /// <param name="borderVm">Next bordet ViewModel</param>
        /// <param name="returnedVm">Collection of already returned ViewModel</param>
        /// <param name="depth">Current depth</param>
        private static Tuple<bool, DragScenarioViewModel, int> GetNextElement(DragScenarioViewModel borderVm, Collection<DragScenarioViewModel> returnedVm, int depth)
        {
            // The search first returns the first unvisited child of borderVm. If there is none, it
            // climbs to the parent and descends through first unvisited children. It returns found
            // false with the parent itself when all the parent's children are visited, or with
            // null when there is no parent.
            DragScenarioViewModel returnElement = null;
            bool found = false;
            foreach (Tuple<Image, Line> tuple in borderVm.Children)
            {
                if (!returnedVm.Contains(tuple.Item1.DataContext as DragScenarioViewModel))
                {
                    returnElement = tuple.Item1.DataContext as DragScenarioViewModel;
                    found = true;
                    break;
                }
            }
            if (returnElement == null)
            {
                // No unvisited child means the walk moves up a level, so depth rises by one.
                depth++;
            }
            if (!found)
            {
                if (borderVm.HasParent)
                {
                    returnElement = borderVm.Parent.DataContext as DragScenarioViewModel;
                    bool spawnCpuLoad = true;
                    // Each pass moves to the first unvisited child. The loop ends at a leaf, or at
                    // an operator where a full pass finds no unvisited child and spawnCpuLoad
                    // stays false.
                    while (returnElement.HasChildren && spawnCpuLoad)
                    {
                        foreach (Tuple<Image, Line> borderTuple in returnElement.Children)
                        {
                            if (!returnedVm.Contains(borderTuple.Item1.DataContext as DragScenarioViewModel))
                            {
                                returnElement = borderTuple.Item1.DataContext as DragScenarioViewModel;
                                found = true;
                                // Each level descended lowers depth by one, so siblings come back
                                // at the depth their first sibling had.
                                depth--;
                                spawnCpuLoad = true;
                                break;
                            }
                            spawnCpuLoad = false;
                        }
                    }
                }
            }
            return new Tuple<bool, DragScenarioViewModel, int>(found, returnElement, depth);
        }

        /// <summary>
        /// Get first element of the scenario
        /// </summary>
        /// <param name="collection">Collection of all scenario elements</param>
        /// <returns>first element of the scenario</returns>
        private static DragScenarioViewModel GetFirstElement(Collection<Image> collection)
        {
            // Picks the start point used by both walks.
            Image firstImage = null;

            // Get first waggle which isn't a delete area
            foreach (Image image in collection)
            {
                // The first image whose name lacks "DeleteArea" is the initial candidate.
                if (!image.Name.Contains("DeleteArea"))
                {
                    firstImage = image;
                    break;
                }
            }

            foreach (Image image in collection)
            {
                if (image != firstImage)
                {
                    double imageLeft = Canvas.GetLeft(image);
                    double firstImageLeft = Canvas.GetLeft(firstImage);
                    double imageTop = Canvas.GetTop(image);
                    double firstImageTop = Canvas.GetTop(firstImage);

                    // The >= comparison keeps the rightmost image, and on a tie the later image in
                    // the collection wins.
                    if (imageLeft >= firstImageLeft)
                    {
                        firstImage = image;
                    }
                }
            }
            // From that image, the descent follows topmost children down to a leaf.
            return GetLeft(firstImage);
        }

        /// <summary>
        /// Find last element on the left
        /// </summary>
        private static DragScenarioViewModel GetLeft(Image image)
        {
            DragScenarioViewModel imageVm = image.DataContext as DragScenarioViewModel;
            if (imageVm.HasChildren)
            {
                // The strict < keeps the earlier tuple in Children when two children have the same
                // top.
                double top = Double.MaxValue;
                Image firstchild = null;
                foreach (Tuple<Image, Line> tuple in imageVm.Children)
                {
                    if (Canvas.GetTop(tuple.Item1) < top)
                    {
                        top = Canvas.GetTop(tuple.Item1);
                        firstchild = tuple.Item1;
                    }
                }
                return GetLeft(firstchild);
            }
            else
            {
                // An element without children is returned as the leaf where the walks begin.
                return image.DataContext as DragScenarioViewModel;
            }
        }
        #endregion
    }
}
