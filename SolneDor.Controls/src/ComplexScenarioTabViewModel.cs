/*
 * Drives the complex counting scenario tab. Both commands first collect the operator and scenario
 * images on the drop canvas, and stop with an info message when there are none. Saving has
 * ComplexScenarioManager validate that set, asks for a name and rejects names already in the
 * template store. It then writes one template row per element of the canvas and announces a
 * TemplateDataChanged event to the installation. Firing asks for a name and passes the result of
 * ComplexScenarioManager.FireDirect, with that name, to the CreateViewFromComplex delegate
 * assigned by the owner of this view model.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Counting;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// Class for Binding to the View ComlexScenarioTab. Represents all ViewModel
    /// Data.
    /// </summary>
    public class ComplexScenarioTabViewModel : ComplexScenarioTabViewModelMain
    {
        #region Attributes

        /// <summary>
        /// Assigned from outside; FireComplexScenario calls it with the six collections produced by
        /// FireDirect and the name entered in the dialog.
        /// </summary>
        public System.Action<Tuple<Collection<long>, Collection<long>, Collection<DateTime>, Collection<DateTime>, List<int>, Collection<string>>, string> CreateViewFromComplex;

        public ExistingScenarioViewModel ExistingScenario { get; protected set; }
        public ComplexOptionsViewModel Options { get; protected set; }
        public SettingsExtendedAlarmManagerViewModel Settings { get; protected set; }
        public ICommand SaveButton { get; protected set; }
        public ICommand ReadyButton { get; protected set; }
        #endregion

        #region Constructors

        /// <summary>
        /// The installation id goes to the base class and to the options and settings view models.
        /// Saving reads it again through base.InstallationId to find the installation that
        /// announces the change.
        /// </summary>
        public ComplexScenarioTabViewModel(Guid installationId)
            : base(installationId)
        {
            ExistingScenario = new ExistingScenarioViewModel();
            Options = new ComplexOptionsViewModel(installationId);
            Settings = new SettingsExtendedAlarmManagerViewModel(installationId);
            SaveButton = new RelayCommand(param => SaveComplexScenario());
            ReadyButton = new RelayCommand(param => FireComplexScenario());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Methods saves the Complex Scenario as as Template in the DataBase.
        /// </summary>
        private void SaveComplexScenario()
        {
            Collection<Image> operators = new Collection<Image>();

            // Only Image children count, and among them only those whose Name contains MathOp or
            // BorderScenario; every other canvas element is ignored.
            foreach (UIElement element in DropViewModel.CanvasCopy.Children)
            {
                if (element.GetType() == typeof(Image))
                {
                    Image imageObject = element as Image;

                    if (imageObject.Name.Contains("MathOp") || imageObject.Name.Contains("BorderScenario"))
                    {
                        operators.Add(imageObject);
                    }
                }
            }

            if (operators.Count == 0)
            {
                VmsDialogs.ShowInfo(SolneDor.TextResources.Resource1.CountingComplex_InvalidScenario, string.Empty);
                return;
            }

            if (ComplexScenarioManager.ValidateComplexScenario(operators))
            {
                // Loaded before the name dialog opens, so the duplicate check compares against the
                // templates stored at this moment.
                List<SolneDor.Base.CountingTemplates> tmpTemplateData = RecAgent.GetAllTemplateData();
                bool boolVar = false;

                GetNameViewModel vm = new GetNameViewModel();
                vm.Message = SolneDor.TextResources.Resource1.ComplexScenario_Name;
                // Prefills the dialog with Default; if a template with that name already exists,
                // accepting it leads back into the dialog.
                vm.Name = "Default";

                ComplexNameDialog dialog = new ComplexNameDialog();
                dialog.DataContext = vm;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                bool? result = VmsDialogs.ShowDialog(VmsDialogs.DefaultWindow, dialog);

                bool ok = true;
                // Comparing the bool? with true fails for both a false and a null dialog result,
                // so cancelling ends the save without a message.
                if (result == ok)
                {
                    // Exact, case-sensitive comparison; the loop does not stop at a match, but
                    // only whether any name matched decides the outcome.
                    foreach (SolneDor.Base.CountingTemplates dataNames in tmpTemplateData)
                    {
                        if (dataNames.Name == vm.Name)
                        {
                            boolVar = true;
                        }
                    }

                    if (boolVar == false)
                    {
                        // An empty name skips the save without a message.
                        if (DropViewModel.CanvasCopy != null && vm.Name != string.Empty)
                        {
                            Collection<SolneDor.Base.CountingTemplates> templateData = ComplexScenarioManager.GetSaveData(DropViewModel.CanvasCopy);

                            // The task only hands its work to the view model's Dispatcher with
                            // Invoke, so rows are written and the event raised on the dispatcher
                            // thread, possibly after this method has returned.
                            Task task = new Task(() =>
                            {
                                this.Dispatcher.Invoke(new System.Action(() =>
                                {
                                    foreach (SolneDor.Base.CountingTemplates data in templateData)
                                    {
                                        // Every row of the scenario gets the same name and the
                                        // value 0 in IsReportingOrCounting before it is stored.
                                        data.Name = vm.Name;
                                        data.IsReportingOrCounting = 0;
                                        RecAgent.AddTemplateData(data);
                                    }
                                    // The change is announced once the rows are added, so
                                    // listeners that reload the templates find the new scenario.
                                    TemplateDataChanged se = new TemplateDataChanged(InstallationManager.GetInstance().GetInstallation(base.InstallationId).EntityAgent.NextId);
                                    InstallationManager.GetInstance().GetInstallation(base.InstallationId).Announce(se);
                                }));
                            });
                            task.Start();
                        }
                    }
                    else
                    {
                        VmsDialogs.ShowInfo(SolneDor.TextResources.Resource1.CountingNewScenario_ScenarioNameExists, string.Empty);
                        // Calling the method again reruns the whole flow: the canvas is rescanned
                        // and validated and the dialog reopens with Default, until an unused name
                        // is entered or the dialog is cancelled.
                        SaveComplexScenario();
                    }
                }
            }
            else
            {
                // Reached when the canvas holds operators but ComplexScenarioManager rejects their
                // arrangement.
                VmsDialogs.ShowInfo(SolneDor.TextResources.Resource1.CountingComplex_InvalidScenario, string.Empty);
            }
        }

        /// <summary>
        /// Fires the Complex Counting Scenario. All Rule Definitions with every
        /// Operator linked between are cached for one time execution in the Counting System.
        /// </summary>
        public void FireComplexScenario()
        {
            // Same canvas scan as in SaveComplexScenario, but no validation follows it.
            Collection<Image> operators = new Collection<Image>();

            foreach (UIElement element in DropViewModel.CanvasCopy.Children)
            {
                if (element.GetType() == typeof(Image))
                {
                    Image imageObject = element as Image;

                    if (imageObject.Name.Contains("MathOp") || imageObject.Name.Contains("BorderScenario"))
                    {
                        operators.Add(imageObject);
                    }
                }
            }

            if (operators.Count == 0)
            {
                VmsDialogs.ShowInfo(SolneDor.TextResources.Resource1.CountingComplex_InvalidScenario, string.Empty);
                return;
            }

            GetNameViewModel vm = new GetNameViewModel();
            vm.Message = SolneDor.TextResources.Resource1.ComplexScenario_Name;
            vm.Name = "Default";

            ComplexNameDialog dialog = new ComplexNameDialog();
            dialog.DataContext = vm;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? result = VmsDialogs.ShowDialog(VmsDialogs.DefaultWindow, dialog);

            // Needs a canvas, a dialog closed with true (GetValueOrDefault turns null into false)
            // and a non-empty name. Unlike saving, the name is not checked against existing
            // templates.
            if (DropViewModel.CanvasCopy != null && result.GetValueOrDefault(false) && vm.Name != string.Empty)
            {
                CreateViewFromComplex(ComplexScenarioManager.FireDirect(DropViewModel.CanvasCopy), vm.Name);
            }
        }
        #endregion
    }
}
