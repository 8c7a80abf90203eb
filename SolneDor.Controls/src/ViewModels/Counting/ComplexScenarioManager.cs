using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Converters;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using ExtendedWidthConverter = SolneDor.Controls.Converters.AdditionConverter;

namespace SolneDor.Controls.ViewModels.Counting
{
    /// <summary>
    /// Helper class for complex scenarios
    /// </summary>
    public class ComplexScenarioManager
    {
        /// <summary>
        /// Fires a direct channel request
        /// </summary>
        /// <param name="canvas">Canvas which the directs were inserted</param>
        /// <returns>Tuple with all neccessary data to fire a direct request</returns>
        public static Tuple<Collection<long>, Collection<long>, Collection<DateTime>, Collection<DateTime>, List<int>, Collection<string>> FireDirect(Canvas canvas)
        {
            // Returns channel IDs, rule IDs, start and end times, intervals and the reference
            // tokens, in that tuple order.
            Collection<Image> collection = new Collection<Image>();
            Collection<long> channelList = new Collection<long>();
            Collection<long> ruleIdList = new Collection<long>();
            Collection<DateTime> startTimeList = new Collection<DateTime>();
            Collection<DateTime> endTimeList = new Collection<DateTime>();
            List<int> intervallList = new List<int>();
            Collection<string> referenceList = new Collection<string>();
            int depth = 0;
            //Find all nodes of scenario structure
            foreach (var item in canvas.Children)
            {
                // Exact type match, so subclasses of Image are skipped. Only names holding MathOp
                // or BorderScenario count as nodes.
                if (item.GetType() == typeof(Image))
                {
                    Image child = (Image)item;
                    if (child.Name.Contains("MathOp") || child.Name.Contains("BorderScenario"))
                    {
                        collection.Add(child);
                    }
                }
            }
            //Check structure for validation
            if (ValidateComplexScenario(collection))
            {
                //Get most top left node
                DragScenarioViewModel start = GetFirstElement(collection);
                //Collection which contains all returned nodes of the function
                Collection<DragScenarioViewModel> returnedVm = new Collection<DragScenarioViewModel>();
                //Scans for the next node recursively to the left
                Tuple<bool, DragScenarioViewModel, int> next = GetNextElement(start, returnedVm, depth);
                //Get the math sign of the first node
                // A single rule has no Parent, so there is no group to open.
                DragScenarioViewModel sign = next.Item2 != null && next.Item2.Parent != null ? (DragScenarioViewModel)next.Item2.Parent.DataContext : null;
                // The innermost group around the first leaf opens with a bracket unless it is an &
                // group.
                if (sign != null && sign.SignValue != DragScenarioViewModel.MathSigns.AND)
                {
                    referenceList.Add("(");
                }
                // start is the cursor. After a leaf it stays put; because the leaf is now in
                // returnedVm, the next call from the same node yields the following unvisited
                // node. It only moves in the else branch.
                do
                {
                    //Recueve next node to the left 
                    next = GetNextElement(start, returnedVm, depth);
                    //Check therereturned depth parameter to build scenario reference string 
                    if (next.Item1 && next.Item2 != null && next.Item2.Channel != null)
                    {
                        #region Save return parameters
                        // These five lists are parallel: index i in each describes the same leaf.
                        channelList.Add(next.Item2.Channel.ID);
                        ruleIdList.Add(next.Item2.Rule.UniqueID);
                        startTimeList.Add(next.Item2.OptionData.StartTime);
                        endTimeList.Add(next.Item2.OptionData.EndTime);
                        intervallList.Add((int)next.Item2.OptionData.SelectedIntervall);
                        #endregion
                        //Fill the scenario reference string
                        #region Build scenario reference
                        if (next.Item2.OptionData.AverageIsChecked)
                        {
                            referenceList.Add("AVG");
                        }
                        // Sign index 0 means no restriction, and an empty number adds no token.
                        if (next.Item2.OptionData.SelectedMathSign != 0 && next.Item2.OptionData.MathNumber != string.Empty)
                        {
                            referenceList.Add(next.Item2.OptionData.MathSigns[next.Item2.OptionData.SelectedMathSign] + next.Item2.OptionData.MathNumber);
                            // The last sign index is the range case. With a second number the
                            // token becomes "Between a AND b"; without it, sign and number stay.
                            if (next.Item2.OptionData.SelectedMathSign == next.Item2.OptionData.MathSigns.Count - 1)
                            {
                                if (next.Item2.OptionData.MathSignCountBetween != string.Empty)
                                {
                                    referenceList[referenceList.Count - 1] = "Between " + next.Item2.OptionData.MathNumber + " AND " + next.Item2.OptionData.MathSignCountBetween;
                                }
                            }
                        }
                        if(next.Item2.HasParent)
                        {
                            sign = (DragScenarioViewModel)next.Item2.Parent.DataContext;
                            // Between siblings the parent's operator is appended. After the last
                            // child the group is closed unless it is &, and the grandparent's
                            // operator follows. A NONE operator adds an empty token.
                            if (next.Item2 != (sign.Children.Last().Item1.DataContext as DragScenarioViewModel))
                            {
                                referenceList.Add(GetMathSign(sign.SignValue));
                            }
                            else
                            {
                                if (sign.SignValue != DragScenarioViewModel.MathSigns.AND)
                                {
                                    referenceList.Add(")");
                                }
                                if (sign.HasParent)
                                {
                                    sign = (DragScenarioViewModel)sign.Parent.DataContext;
                                    referenceList.Add(GetMathSign(sign.SignValue));
                                }
                            }
                        }
                        #endregion

                        //Save vm to a checked collection
                        returnedVm.Add(next.Item2);
                    }
                    else
                    {
                        //Test if the scenario contains only one element
                        #region Single scenario
                        if (collection.Count == 1)
                        {
                            #region Save return parameters
                            channelList.Add(start.Channel.ID);
                            ruleIdList.Add(start.Rule.UniqueID);
                            startTimeList.Add(start.OptionData.StartTime);
                            endTimeList.Add(start.OptionData.EndTime);
                            intervallList.Add((int)start.OptionData.SelectedIntervall);
                            #endregion
                            //Fill the scenario reference string

                            #region Build scenario reference
                            if (start.OptionData.AverageIsChecked)
                            {
                                referenceList.Add("AVG");
                            }
                            if (start.OptionData.SelectedMathSign != 0 && start.OptionData.MathNumber != string.Empty)
                            {
                                referenceList.Add(start.OptionData.MathSigns[start.OptionData.SelectedMathSign] + start.OptionData.MathNumber);
                                if (start.OptionData.SelectedMathSign == start.OptionData.MathSigns.Count - 1)
                                {
                                    if (start.OptionData.MathSignCountBetween != string.Empty)
                                    {
                                        referenceList[referenceList.Count - 1] = "Between " + start.OptionData.MathNumber + " AND " + start.OptionData.MathSignCountBetween;
                                    }
                                }
                            }
                            #endregion
                        }
                        #endregion
                        //Scan if this node is the last channel element of the scenario
                        #region Add open bracket
                        if (!returnedVm.Contains(next.Item2) && next.Item2 != null && next.Item2.SignValue != DragScenarioViewModel.MathSigns.NONE && next.Item2.SignValue != DragScenarioViewModel.MathSigns.AND &&
                            !referenceList.Last().Contains("(") && !referenceList.Last().Contains(")"))
                        {
                            referenceList[referenceList.Count - 1] += "(";
                        }
                        #endregion
                        //Save return structure to compare in the next loop
                        if (next.Item2 != null && !returnedVm.Contains(next.Item2))
                        {
                            returnedVm.Add(next.Item2);
                        }
                        // A null node ends the walk.
                        start = next.Item2;
                    }
                    //Build complete scenario reference string
                } while (start != null);
                // A trailing token after more than one node is dropped unless it contains ")"
                // or "&".
                if (collection.Count > 1 && !referenceList.Last().Contains(")") && !referenceList.Last().Contains("&"))
                {
                    referenceList.RemoveAt(referenceList.Count - 1);
                }
                //Check if scenario contains an invalid string like: '&(' with math signs
                if(referenceList.Contains("&(") && (referenceList.Contains("+") || referenceList.Contains("-") || referenceList.Contains("*")))
                {
                    VmsDialogs.ShowInfo(Resource1.CountingComplex_InvalidScenario, Resource1.Counting_ComplexScenario);
                    channelList = new Collection<long>();
                }
            }
            else
            {
                // On an invalid structure all lists come back empty.
                VmsDialogs.ShowInfo(Resource1.CountingComplex_InvalidScenario, string.Empty);
            }

            return new Tuple<Collection<long>, Collection<long>, Collection<DateTime>, Collection<DateTime>, List<int>, Collection<string>>(
                channelList, ruleIdList, startTimeList, endTimeList, intervallList, referenceList);
        }
        #region Parsing methods
        /// <summary>
        /// Reads all necessary scenario information from a complex counting template
        /// </summary>
        /// <param name="data">Such a template</param>
        /// <param name="entAgent">An entity agent to receive further information about channel and counting rule</param>
        /// <returns>A collection with elements which are suitable for the representation in the drag zone</returns>
        public static Collection<UIElement> ParseScenarioToComplex(NewScenarioViewModel data, IEntityAgent entAgent)
        {
            Collection<UIElement> collection = new Collection<UIElement>();
            Collection<Tuple<int, UIElement>> tupleCollection = new Collection<Tuple<int, UIElement>>();
            Collection<UIElement> usedCollection = new Collection<UIElement>();
            //Data is now parsed depth wise 
            for (int i = 0; i < data.MultipleChannelID.Count; i++)
            {
                //Create rule elements
                if (data.MultipleChannelID[i] != -1)
                {
                    LightweightEntity entity = entAgent.GetLightweightEntity(data.MultipleChannelID[i]);
                    MethodResult<SolneDor.BusinessLogic.HeavyweightEntities.VcaApiChannelEntity> result = entAgent.GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.VcaApiChannelEntity>(entity.ID, null);
                    // If the channel lookup fails the entry is skipped without a message, so a
                    // later operator finds one child fewer.
                    if (result.Result == Error.OK)
                    {
                        //Search for counting rule
                        SolneDor.BusinessLogic.HeavyweightEntities.VideoAnalysisRule rule = null;
                        // The last rule with a matching UniqueID wins.
                        foreach (var item in result.ReturnValue.Rules)
                        {
                            if (item.UniqueID == data.MultipleRuleID[i])
                            {
                                rule = item;
                            }
                        }
                        if (rule != null)
                        {
                            //Adds new rule element
							DragScenarioViewModel newElement = new DragScenarioViewModel(DragScenarioViewModel.MathSigns.NONE);
							newElement.Channel = entity;
							newElement.Rule = rule;
							newElement.OptionData = new ComplexOptionsViewModel(entAgent.InstallationID);
                            #region Fill option data
                            // The per-rule lists are read at index i. If one is shorter, the
                            // assignments before the failing one stay, the list counts are logged
                            // and the element is still added.
                            try
                            {
                            newElement.OptionData.AverageIsChecked = data.MultipleAverage[i];
                            newElement.OptionData.MathNumber = data.MultipleSelMathNumber[i];
                            newElement.OptionData.MathSignCountBetween = data.MultipleSelMathNumberBetween[i];
                            // The interval is one value for the whole template, shared by all
                            // rules.
                            newElement.OptionData.SelectedIntervall = data.SelectedIntervall;
                            newElement.OptionData.SelectedMathSign = data.MultipleSelMathSign[i];
                            newElement.OptionData.SelectedNumberIndex = data.MultipleSelNumber[i];
                            newElement.OptionData.SelectedPeriod = data.MultipleSelPeriod[i];
                            newElement.OptionData.SelectedRule = rule;
                            newElement.OptionData.SelectedTimeTemplate = data.MultipleSelTime[i];
                            }
                            catch (Exception e)
                            {
                                VmsDialogs.ShowInfo(Resource1.ComplexScenarioManager_ErrorWhileParsing, string.Empty);
                                Log.Info("ParseScenarioToComplex", "Error while parsing complex scenario.");
                                Log.Info("ParseScenarioToComplex", e.Message);
                                Log.Info("ParseScenarioToComplex", e.StackTrace);
                                Log.Info("ParseScenarioToComplex", "Count of average is " + data.MultipleAverage.Count);
                                Log.Info("ParseScenarioToComplex", "Count of math number is " + data.MultipleSelMathNumber.Count);
                                Log.Info("ParseScenarioToComplex", "Count of math number between is " + data.MultipleSelMathNumberBetween.Count);
                                Log.Info("ParseScenarioToComplex", "Count of math sign is " + data.MultipleSelMathSign.Count);
                                Log.Info("ParseScenarioToComplex", "Count of selected number is " + data.MultipleSelNumber.Count);
                                Log.Info("ParseScenarioToComplex", "Count of selected period is " + data.MultipleSelPeriod.Count);
                                Log.Info("ParseScenarioToComplex", "Count of selected time is " + data.MultipleSelTime.Count);
                            }
                            #endregion
                            //Fill rule label
                            Label label = new Label();
                            label.Content = rule.RuleName;
                            label.Foreground = Brushes.White;
                            newElement.Label = label;
                            //Create border i.e. governing element
                            Image newImage = CreateScenarioBorder(rule.RuleName);
                            newImage.DataContext = newElement;
                            //Set size of border
                            Binding widthBinding = new Binding();
                            widthBinding.Path = new PropertyPath("ActualWidth");
                            widthBinding.Source = newElement.Label;
                            widthBinding.Converter = new ExtendedWidthConverter();
                            widthBinding.ConverterParameter = 10;
                            newImage.SetBinding(Image.WidthProperty, widthBinding);
                            collection.Add(newImage);
							// CombSign is "sign.depth", with an empty sign for a rule, e.g. ".1".
							// This parse has no guard, so a malformed entry throws out of the
							// method.
							tupleCollection.Add(new Tuple<int, UIElement>(Convert.ToInt32(data.MultipleCombSigns[i].Split('.')[1]), collection.Last()));
                        }
                        else
                        {
                            VmsDialogs.ShowError(Resource1.ComplexScenario_RuleDeleted, string.Empty, Error.Unknown);
                            // A deleted rule aborts the whole parse: null is returned and the
                            // elements built so far are dropped.
                            return null;
                        }
                    }
                }
                else
                {
                    // The sign comes from the text before the first dot; an unknown sign gives
                    // NONE.
                    DragScenarioViewModel newElement = new DragScenarioViewModel(GetMathSign(data.MultipleCombSigns[i]));
                    int depth = 0;
                    try
                    {
                        // If parsing fails the depth stays 0, so only elements of depth -1 could
                        // be adopted.
                        depth = Convert.ToInt32(data.MultipleCombSigns[i].Split('.')[1]);
                    }
                    catch (Exception e)
                    {
                        Log.Warn("ParseScenarioToComplex", string.Format("{0} while trying to convert {1}: {2}", e.GetType().Name, data, e.Message));
                    }
                    //Test if an item is on the same depth 
                    //Sadly no index based searching is possible
                    foreach (var item in tupleCollection)
                    {
                        int itemDepth = item.Item1;
                        // An operator at depth d adopts every not yet adopted element of depth d -
                        // 1 that appeared earlier in the list, so entries must be stored children
                        // first, as GetSaveData writes them. For ".1", ".1", "+.2" the plus node
                        // gets both rules.
                        if (depth - 1 == itemDepth)
                        {
                            // Each element is attached to at most one operator, the first matching
                            // one in list order.
                            if (!usedCollection.Contains(item.Item2))
                            {
                                Line line = new Line();
                                line.StrokeThickness = 2;
                                line.Stroke = Brushes.Black;
                                line.X2 = 20;
                                // Connector lines go into the returned collection before their
                                // operator image.
                                collection.Add(line);
                                newElement.Children.Add(new Tuple<Image, Line>(item.Item2 as Image, line));
                                usedCollection.Add(item.Item2 as Image);
                            }
                        }
                    }
                    Image newImage = CreateMathOpBorder(data.MultipleCombSigns[i]);
                    foreach (var item in newElement.Children)
                    {
                        DragScenarioViewModel vm = (DragScenarioViewModel)item.Item1.DataContext;
                        vm.Parent = newImage;
                        vm.ParentLine = item.Item2;
                        vm.HasParent = true;
                    }
                    // HasChildren is set even when no child was found.
                    newElement.HasChildren = true;
                    newImage.DataContext = newElement;
                    collection.Add(newImage);
                    try
                    {
                        // If the depth cannot be parsed the operator is not registered, so no
                        // later operator can adopt it.
                        tupleCollection.Add(new Tuple<int, UIElement>(Convert.ToInt32(data.MultipleCombSigns[i].Split('.')[1]), collection.Last()));
                    }
                    catch (Exception e)
                    {
                        Log.Warn("ParseScenarioToComplex", string.Format("{0} while trying to add {1}: {2}", e.GetType().Name, data, e.Message));
                    }
                }
            }
            // Holds rule images, connector lines and operator images in creation order.
            return collection;
        }
        /// <summary>
        /// Reads all necessary scenario information for the generation of the scenario template
        /// </summary>
        /// <param name="canvas">The entire drag zone</param>
        /// <returns>A collection of templates</returns>
        public static Collection<CountingTemplates> GetSaveData(Canvas canvas)
        {
            Collection<Image> collection = new Collection<Image>();
            Collection<CountingTemplates> newTemplates = new Collection<CountingTemplates>();
            // The first leaf is stored as depth 1, so its parent operator lands at 2.
            int depth = 1;
            //Search for all scenario nodes
            foreach (var item in canvas.Children)
            {
                if (item.GetType() == typeof(Image))
                {
                    Image child = (Image)item;
                    if (child.Name.Contains("MathOp") || child.Name.Contains("BorderScenario"))
                    {
                        collection.Add(child);
                    }
                }
            }
            //Get most top left element
            DragScenarioViewModel start = GetFirstElement(collection);
            Collection<DragScenarioViewModel> returnedVm = new Collection<DragScenarioViewModel>();
            //Searches for the next node to the left
            var next = new Tuple<bool, DragScenarioViewModel, int>(false, start, depth);
            do
            {
                //Creates a scenario template
                CountingTemplates complexTemplate = CreateTemplate(next.Item2, next.Item3);
                //Adds template to a template collection
                newTemplates.Add(complexTemplate);
                //Adds vm to a checked collection
                returnedVm.Add(next.Item2);
                //Gets next nodes
                next = GetNextElement(start, returnedVm, next.Item3);
                start = next.Item2;
            } while (start != null);
            return newTemplates;
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Creates a single scenario template
        /// </summary>
        /// <param name="data">Data of the visual scenario element</param>
        /// <param name="depth">Depth of the scenario node</param>
        /// <returns>A template representation of the visual scenario node</returns>
        private static CountingTemplates CreateTemplate(DragScenarioViewModel data, int depth)
        {
            CountingTemplates newTemplate = new CountingTemplates();
            // A rule is stored with an empty sign before the dot, e.g. ".2", which
            // GetMathSign(string) reads back as NONE. An operator is stored as e.g. "+.3".
            if (DragScenarioViewModel.MathSigns.NONE == data.SignValue)
            {
                newTemplate.ChannelID = data.Channel.ID;
                newTemplate.RuleID = data.Rule.UniqueID;
                newTemplate.CombSign = "." + depth;
                // Without option data only channel, rule and depth are stored.
                if (data.OptionData != null)
                {
                    newTemplate.Average = data.OptionData.AverageIsChecked;
                    newTemplate.Intervall = (int)data.OptionData.SelectedIntervall;
                    newTemplate.Number = data.OptionData.SelectedNumberIndex;
                    // A relative period stores its index; a fixed range stores start and end as
                    // TimeConversion values joined by "/".
                    if (!data.OptionData.FixIsSelected)
                    {
                        newTemplate.Period = data.OptionData.SelectedPeriod.ToString();
                    }
                    else
                    {
                        newTemplate.Period = TimeConversion.DateTimeToLong(data.OptionData.StartTime).ToString() + "/" + TimeConversion.DateTimeToLong(data.OptionData.EndTime).ToString();
                    }
                    newTemplate.RestrictionNumber = data.OptionData.MathNumber;
                    newTemplate.RestrictionNumberBetween = data.OptionData.MathSignCountBetween;
                    newTemplate.RestrictionSign = data.OptionData.SelectedMathSign.ToString();
                    newTemplate.TimeIntervall = data.OptionData.SelectedTimeTemplate.ToString();
                }
            }
            //If its a math sign this information has to be saved too
            else
            {
                newTemplate.CombSign = GetMathSign(data.SignValue) + "." + depth;
            }
            return newTemplate;
        }
        /// <summary>
        /// Creates a rule node
        /// </summary>
        /// <param name="name">Name of the rule</param>
        /// <returns>A rule node</returns>
        private static Image CreateScenarioBorder(string name)
        {
            Image newBorder = new Image
            {
                Source = ImageSourceFactory.CreateFromUri("counting_blank.png"),
                Name = "BorderScenario",
                Stretch = Stretch.Fill,
                Height = 30,
            };
            return newBorder;
        }
        /// <summary>
        /// Creates a math sign node
        /// </summary>
        /// <param name="mathSign">String which represents a math sign</param>
        /// <returns>A math sign node</returns>
        private static Image CreateMathOpBorder(string mathSign)
        {
            Image mathOpBorder = new Image();
			// Checked in the order +, -, *; any other text, "&" included, gives an & node. The
			// whole "sign.depth" string may be passed.
			if (mathSign.Contains("+"))
			{
				mathOpBorder.Source = ImageSourceFactory.CreateFromUri("counting_plus.png");
				// The MathOp prefix is how FireDirect and GetSaveData find operator nodes on the
				// canvas.
				mathOpBorder.Name = "MathOpPlus";
			}
			else if (mathSign.Contains("-"))
			{
				mathOpBorder.Source = ImageSourceFactory.CreateFromUri("counting_minus.png");
				mathOpBorder.Name = "MathOpMinus";
			}
			else if (mathSign.Contains("*"))
			{
				mathOpBorder.Source = ImageSourceFactory.CreateFromUri("counting_multi.png");
				mathOpBorder.Name = "MathOpMul";
			}
			else
			{
				mathOpBorder.Source = ImageSourceFactory.CreateFromUri("counting_and.png");
				mathOpBorder.Name = "MathOpAnd";
			}
			return mathOpBorder;
        }
        #region MathSigns
        /// <summary>
        /// Gets the math sign string out of an enum value
        /// </summary>
        /// <param name="mathSign">Math sign option</param>
        /// <returns>A string representation of the math sign enum</returns>
        private static string GetMathSign(DragScenarioViewModel.MathSigns mathSign)
        {
            // NONE and unknown values give an empty string, which FireDirect still adds as a
            // token.
            string result = string.Empty;
            switch (mathSign)
            {
                case DragScenarioViewModel.MathSigns.NONE:
                    break;
                case DragScenarioViewModel.MathSigns.PLUS:
                    result = "+";
                    break;
                case DragScenarioViewModel.MathSigns.MINUS:
                    result = "-";
                    break;
                case DragScenarioViewModel.MathSigns.MULTIPLICATION:
                    result = "*";
                    break;
                case DragScenarioViewModel.MathSigns.AND:
                    result = "&";
                    break;
                default:
                    break;
            }
            return result;
        }
        /// <summary>
        /// Gets the enum value of a math sign
        /// </summary>
        /// <param name="mathSign">String representation of a math sign</param>
        /// <returns>Corresponding enum value</returns>
        private static DragScenarioViewModel.MathSigns GetMathSign(string mathSign)
        {
            DragScenarioViewModel.MathSigns sign = DragScenarioViewModel.MathSigns.NONE;
            switch (mathSign.Split('.')[0])
            {
                case "+":
                    sign = DragScenarioViewModel.MathSigns.PLUS;
                    break;
                case "-":
                    sign = DragScenarioViewModel.MathSigns.MINUS;
                    break;
                case "*":
                    sign = DragScenarioViewModel.MathSigns.MULTIPLICATION;
                    break;
                case "&":
                    sign = DragScenarioViewModel.MathSigns.AND;
                    break;
                default:
                    break;
            }
            return sign;
        }
        #endregion
        /// <summary>
        /// Validates the scenario structure
        ///  throug top left and right corners
        /// </summary>
        /// <param name="collection">Scenario vms</param>
        /// <returns>Boolean value if the structure is valid</returns>
        public static bool ValidateComplexScenario(Collection<Image> collection)
        {
            bool test = true;
            //Index to test single scenario outside of any bracket/math command
            int index = 0;
            //Get most bottom left element
            DragScenarioViewModel condic = (DragScenarioViewModel)collection.First().DataContext;
            do
            {
                //Same as above
                if(condic.Children.Count != 0)
                {
                    condic = (DragScenarioViewModel)condic.Children.First().Item1.DataContext;
                }
                else if (condic.OptionData == null)
                {
                    return false;
                }
            } while (condic.OptionData == null);
            DragScenarioViewModel pre;
            int index2 = condic.OptionData.SelectedPeriod;
            // Windows are relative to the current minute, so two windows only compare equal when
            // computed within the same minute.
            var time = SetDateTime(condic.OptionData.SelectedTimeTemplate, condic.OptionData.SelectedNumberIndex, condic.OptionData.SelectedPeriod);
            DateTime dt = time.Item1;
            DateTime dt2 = time.Item2;

            foreach (var item in collection)
            {
                //Test every element if it is properly connected with the og element
                //Get the vm of the current node
                condic = (DragScenarioViewModel)item.DataContext;
                //Reset condic.OptionData.StartTime and condic.OptionData.EndTime for &-math signs.
                //If the scenario was changed by the user and then it was added to an and-structure, then the option parameters aren't changed.
                if(condic.Parent != null)
                {
                    pre = (DragScenarioViewModel)condic.Parent.DataContext;
                    // A leaf under an & operator resets the reference window to its own, so &
                    // children may differ in window. They must still share the reference period
                    // index. The reset window also carries over to leaves checked later in
                    // collection order.
                    if (condic.SignValue == DragScenarioViewModel.MathSigns.NONE && pre.SignValue == DragScenarioViewModel.MathSigns.AND)
                    {
                        time = SetDateTime(condic.OptionData.SelectedTimeTemplate, condic.OptionData.SelectedNumberIndex, condic.OptionData.SelectedPeriod);
                        dt = time.Item1;
                        dt2 = time.Item2;
                    }
                }
                if (condic.Channel != null)
                {
                    //Also update the &-option parameters here.
                    time = SetDateTime(condic.OptionData.SelectedTimeTemplate, condic.OptionData.SelectedNumberIndex, condic.OptionData.SelectedPeriod);
                    // Validation writes each leaf's freshly computed window back into its option
                    // data. FireDirect reads StartTime and EndTime only after validating, so
                    // moving the validation call after those reads would send stale times.
                    condic.OptionData.StartTime = time.Item1;
                    condic.OptionData.EndTime = time.Item2;
                    //Test if there is only one element which isnt connected with an governing statement
                    if (!condic.HasParent && collection.Count > 1)
                    {
                        test = false;
                        break;
                    }
                    //Test if the &-option apply to the same time interval
                    if (index2 == condic.OptionData.SelectedPeriod && dt == condic.OptionData.StartTime && dt2 == condic.OptionData.EndTime)
                    {
                        continue;
                    }
                    else
                    {
                        test = false;
                        break;
                    }
                }
                else
                {
                    //Test if the math sign has a child element 
                    if (!condic.HasChildren || condic.Children.Count < 2)
                    {
                        test = false;
                        break;
                    }
                    // Only one operator may be the root; a second root fails.
                    if (!condic.HasParent)
                    {
                        index++;
                        if(index > 1)
                        {
                            test = false;
                            break;
                        }
                    }
                }
            }
            return test;
        }
        /// <summary>
        /// Converts the time parameter which specify a &-option to a real date time
        /// </summary>
        /// <param name="timeTemplate">Period option</param>
        /// <param name="mathNumer">Numeric Part of time</param>
        /// <param name="period">Non numeric Part of time</param>
        /// <returns>Tuple with start time and end time</returns>
        private static Tuple<DateTime, DateTime> SetDateTime(int timeTemplate, int mathNumer, int period)
        {
            DateTime startTime = new DateTime();
            DateTime endTime = new DateTime();
            DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
            #region Recalculate millis- and seconds
            now = now.AddMilliseconds(-now.Millisecond);
            now = now.AddSeconds(-now.Second);
            #endregion
            // Template 0 gives whole units ending at the start of the current unit; template 1
            // gives a rolling window ending now. Other template values leave both times at the
            // default DateTime. Under template 1 an unknown period leaves only the start at
            // default.
            if (timeTemplate == 0)
            {
                if (period == 0)//Minutes
                {
                    // n + 1 units are taken: n = 2 at 14:37 gives 14:34 to 14:37.
                    endTime = now;
                    now = now.AddMinutes(-Convert.ToInt32(mathNumer + 1));
                    startTime = now;
                }
                else if (period == 1)//Hours
                {
                    // n = 2 at 14:37 gives 11:00 to 14:00.
                    now = now.AddMinutes(-now.Minute);
                    startTime = now.AddHours(-Convert.ToInt32(mathNumer + 1));
                    endTime = now;
                }
                else if (period == 2)//Days
                {
                    // The end is today's midnight; n = 2 starts three days earlier.
                    now = now.AddMinutes(-now.Minute);
                    now = now.AddHours(-now.Hour);
                    startTime = now.AddDays(-Convert.ToInt32(mathNumer + 1));
                    endTime = now;
                }
                else if (period == 3)//Weeks
                {
                    now = now.AddMinutes(-now.Minute);
                    now = now.AddHours(-now.Hour);
                    // Steps back to the most recent Sunday, today if it is one; n = 2 starts 15
                    // days before it.
                    for (; now.DayOfWeek != DayOfWeek.Sunday; now = now.AddDays(-1)) ;
                    startTime = now.AddDays(-(Convert.ToInt32(mathNumer) * 7 + 1));
                    endTime = now;
                }
                else if (period == 4)//Month
                {
                    now = now.AddMinutes(-now.Minute);
                    now = now.AddHours(-now.Hour);
                    // Each step jumps to the last day of the previous month, so the end is
                    // midnight on the last day of last month. The check uses the live clock's
                    // month.
                    for (; now.Month == DateTime.Now.Month; now = now.AddDays(-now.Day)) ;
                    endTime = now;
                    // The day after that end is the first of this month; the start lies n + 1
                    // months before it, e.g. February 1 for n = 0 in March.
                    now = now.AddDays(1);
                    startTime = now.AddMonths(-Convert.ToInt32(mathNumer + 1));
                }
            }
            else if (timeTemplate == 1)
            {
                if (period == 0)
                {
                    // n = 2 at 14:37 gives 14:34 to 14:37.
                    startTime = now.AddMinutes(-Convert.ToInt32(mathNumer + 1));
                }
                else if (period == 1)
                {
                    startTime = now.AddHours(-Convert.ToInt32(mathNumer + 1));
                }
                else if (period == 2)
                {
                    startTime = now.AddDays(-Convert.ToInt32(mathNumer + 1));
                }
                else if (period == 3)
                {
                    startTime = now.AddDays(-(Convert.ToInt32(mathNumer) * 7 + 1));
                }
                else if (period == 4)
                {
                    startTime = now.AddMonths(-Convert.ToInt32(mathNumer + 1));
                }
                endTime = now;
            }
            return new Tuple<DateTime, DateTime>(startTime, endTime);
        }
        /// <summary>
        /// Get recursively the next element to the lefto
        /// </summary>
        /// <param name="borderVm">Current node</param>
        /// <param name="returnedVm">Checked collection</param>
        /// <param name="depth">Return parameter to build the scenario string</param>
        /// <returns>Next node to the left</returns>
        private static Tuple<bool, DragScenarioViewModel, int> GetNextElement(DragScenarioViewModel borderVm, Collection<DragScenarioViewModel> returnedVm, int depth)
        {
            // Returns (found, node, depth). An unvisited child comes back with the same depth.
            // Otherwise the depth rises by one. If there is a parent, the walk descends from it
            // through first unvisited children, lowering the depth per step. If none remain, the
            // parent itself comes back with found false; with no parent the node is null. Example:
            // from a leaf at depth 1 with an unvisited sibling the depth goes 1, 2, 1 and the
            // sibling is returned at 1. After the last sibling the parent is returned at 2.
            DragScenarioViewModel returnModel = null;
            bool result = false;

            //Scans for the next node on the same depth
            foreach (Tuple<Image, Line> item in borderVm.Children)
            {
                if (!returnedVm.Contains(item.Item1.DataContext as DragScenarioViewModel))
                {
                    returnModel = item.Item1.DataContext as DragScenarioViewModel;
                    result = true;
                    break;
                }
            }
            //If no node was found in depth the depth is increased
            if (returnModel == null)
            {
                depth++;
            }
            //If nodes are exhausted the parent object is governing and has to be entered to the reference string
            if (!result && borderVm.HasParent)
            {
                returnModel = (DragScenarioViewModel)borderVm.Parent.DataContext;
                bool found = true;
                // Relies on every node with HasChildren having at least one child.
                while (returnModel.HasChildren && found)
                {
                    foreach (Tuple<Image, Line> item in returnModel.Children)
                    {
                        if (!returnedVm.Contains(item.Item1.DataContext as DragScenarioViewModel))
                        {
                            returnModel = (DragScenarioViewModel)item.Item1.DataContext;
                            result = true;
                            // Each step down lowers the depth by one, matching the rise taken when
                            // climbing.
                            depth--;
                            found = true;
                            break;
                        }
                        found = false;
                    }
                }
            }
            return new Tuple<bool, DragScenarioViewModel, int>(result, returnModel, depth);
        }
        /// <summary>
        /// Gets the most-top-left ViewModel
        /// </summary>
        /// <param name="collection">Collection which contain all visual elements</param>
        /// <returns>Most-top-left ViewModel</returns>
        private static DragScenarioViewModel GetFirstElement(Collection<Image> collection)
        {
            Image child = null;
            //Gets the first child without the delete area
            foreach (var item in collection)
            {
                if (item.Name.Contains("DeleteArea"))
                {
                    continue;
                }
                else
                {
                    child = item;
                    break;
                }
            }
            //Compares every element to find the last element with the greatest x value
            foreach (var item in collection)
            {
                if (item != child)
                {
                    double itemLeft = Canvas.GetLeft(item);
                    double childLeft = Canvas.GetLeft(child);
                    if (itemLeft >= childLeft)
                    {
                        child = item;
                    }
                }
            }
            // From there it descends to a leaf through the topmost child at each level.
            return GetLeft(child);
        }

        private static DragScenarioViewModel GetLeft(Image image)
        {
            var data = (DragScenarioViewModel)image.DataContext;
            // Follows the child with the smallest Canvas.Top. HasChildren must come with a
            // non-empty Children list, or top stays null.
            if (data.HasChildren)
            {
                double y = Double.MaxValue;
                Image top = null;
                foreach (var item in data.Children)
                {
                    if (Canvas.GetTop(item.Item1) < y)
                    {
                        y = Canvas.GetTop(item.Item1);
                        top = item.Item1;
                    }
                }
                return GetLeft(top);
            }
            return image.DataContext as DragScenarioViewModel;
        }
        #endregion

        private static ILogger Log = LoggerFactory.GetLogger(typeof(ComplexScenarioManager));
    }
}
