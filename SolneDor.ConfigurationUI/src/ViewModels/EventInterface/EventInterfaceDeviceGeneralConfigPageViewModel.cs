/*
 * Edits an event interface device entity by mirroring its name, enabled flag, chosen runtime
 * module and required and optional parameter lists into bindable properties, then writing them
 * back. Init fills the module choices, UpdateViewModel copies the entity into the properties, and
 * UpdateEntity copies them back, so modules must be loaded before UpdateViewModel can match a
 * module. Loading runs with IgnoreModified set so that filling properties does not count as a user
 * edit. Each counted edit goes through Modified, which also sets the layer's device-modified flag,
 * and DataValid rejects an activated device with blank required parameters.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public class EventInterfaceDeviceGeneralConfigPageViewModel : ConfigPageViewModel
    {
        private List<EventInterfaceParameterViewModel> _requiredParameters = new List<EventInterfaceParameterViewModel>();
        private List<EventInterfaceParameterViewModel> _optionalParameters = new List<EventInterfaceParameterViewModel>();

        /// <summary>
        /// The cast uses "as", so this is null when the layer entity is another type; every member
        /// that reads it assumes the entity is an EventInterfaceDeviceEntity.
        /// </summary>
        private EventInterfaceDeviceEntity DeviceEntity
        {
            get { return LayerHeavyweightEntity as EventInterfaceDeviceEntity; }
        }

        protected override IEntityAgent EntityAgent { get; }

        public ObservableCollection<LightweightEntity> RuntimeModules { get; private set; }

        private LightweightEntity _selectedModule;

        public LightweightEntity SelectedModule
        {
            get { return _selectedModule; }
            set
            {
                // The setters of SelectedModule, IsActivated and Name act only on a real change,
                // and report Modified only while IgnoreModified is false.
                if (value != _selectedModule)
                {
                    _selectedModule = value;
                    OnPropertyChanged(false, "SelectedModule");

                    if (!IgnoreModified)
                    {
                        Modified(this, new global::System.EventArgs());
                    }
                }
            }
        }
        
        private bool _isActivated;

        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                if (value != _isActivated)
                {
                    _isActivated = value;
                    OnPropertyChanged(false, "IsActivated");

                    if (!IgnoreModified)
                    {
                        Modified(this, new global::System.EventArgs());
                    }
                }
            }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged(false, "Name");

                    if (!IgnoreModified)
                    {
                        Modified(this, new global::System.EventArgs());
                    }
                }
            }
        }

        public List<EventInterfaceParameterViewModel> RequiredParameters
        {
            get => _requiredParameters;
            set
            {
                // Swapping the list notifies bindings but does not report Modified, and
                // HasRequiredParameters is notified by the caller, not here.
                if (value != _requiredParameters)
                {
                    _requiredParameters = value;
                    OnPropertyChanged(false, "RequiredParameters");
                }
            }
        }

        public List<EventInterfaceParameterViewModel> OptionalParameters
        {
            get => _optionalParameters;
            set
            {
                if (value != _optionalParameters)
                {
                    _optionalParameters = value;
                    OnPropertyChanged(false, "OptionalParameters");
                }
            }
        }

        public bool HasRequiredParameters => RequiredParameters.Count() > 0;

        public bool HasOptionalParameters => OptionalParameters.Count() > 0;

        public EventInterfaceDeviceGeneralConfigPageViewModel(IEntityAgent entityAgent)
        {
            this.EntityAgent = entityAgent;
            // Setting up the module collection and caption is wrapped in IgnoreModified so
            // construction is not seen as an edit.
            IgnoreModified = true;
            RuntimeModules = new ObservableCollection<LightweightEntity>();
            this.PageCaption = Resource1.Common;
            IgnoreModified = false;
        }

        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            Task result = base.Init(entityAgent, out error);

            // On a base error the module list is not filled and the base error is passed back
            // unchanged.
            if (error != Error.OK)
            {
                return result;
            }
            IgnoreModified = true;
            InitRuntimeModules();
            IgnoreModified = false;

            error = Error.OK;
            return result;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // The caller chooses whether this load counts as an edit; the flag is reset to false
            // at the end whatever it was before.
            IgnoreModified = ignoreModified;

            // Matches the entity's REID against the IDs of modules loaded by InitRuntimeModules.
            SelectedModule = RuntimeModules.Find(m => m.ID == DeviceEntity.REID);
            IsActivated = DeviceEntity.Enabled;
            Name = DeviceEntity.Name;

            UpdateViewModelParameters();
            
            IgnoreModified = false;
        }

        public void UpdateViewModelParameters()
        {
            List<EventInterfaceParameterViewModel> requiredParameters = new List<EventInterfaceParameterViewModel>();
            foreach (var parameter in DeviceEntity.RequiredParameters)
            {
                var vm = new EventInterfaceParameterViewModel(parameter.Name, parameter.Value, parameter.IsPassword);
                // Hooking each parameter's PropertyChanged to Modified makes any change to a
                // parameter mark the page and device as modified.
                vm.PropertyChanged += Modified;
                requiredParameters.Add(vm);
            }
            // The list is replaced only when its contents differ, so existing parameter view
            // models are kept when nothing changed.
            if (!AreListsEqual(RequiredParameters, requiredParameters))
            {
                RequiredParameters = requiredParameters;
                RaisePropertyChanged(nameof(HasRequiredParameters));
            }

            List<EventInterfaceParameterViewModel> optionalParameters = new List<EventInterfaceParameterViewModel>();
            foreach (var parameter in DeviceEntity.OptionalParameters)
            {
                var vm = new EventInterfaceParameterViewModel(parameter.Name, parameter.Value, parameter.IsPassword);
                vm.PropertyChanged += Modified;
                optionalParameters.Add(vm);
            }
            if (!AreListsEqual(OptionalParameters, optionalParameters))
            {
                OptionalParameters = optionalParameters;
                RaisePropertyChanged(nameof(HasOptionalParameters));
            }
        }

        private bool AreListsEqual(List<EventInterfaceParameterViewModel> listA, List<EventInterfaceParameterViewModel> listB)
        {
            if (listA.Count != listB.Count) return false;
            // Except compares with the element type's Equals and GetHashCode and works as a set,
            // so duplicates collapse: A=[x,x] and B=[x,y] have equal counts, A except B is empty,
            // and the lists count as equal.
            return listA.Except(listB).Count() == 0;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            DeviceEntity.Name = Name;
            DeviceEntity.Enabled = IsActivated;

            // With no module selected, the entity keeps its previous REID.
            if (SelectedModule != null)
            {
                DeviceEntity.REID = SelectedModule.ID;
            }

            // The entity gets fresh EventInterfaceParameter objects carrying the current name,
            // value and password flag of each view model.
            DeviceEntity.RequiredParameters = RequiredParameters.Select(p => new EventInterfaceParameter()
            {
                Name = p.Name,
                Value = p.Value,
                IsPassword = p.IsPassword
            }).ToList();
            DeviceEntity.OptionalParameters = OptionalParameters.Select(p => new EventInterfaceParameter()
            {
                Name = p.Name,
                Value = p.Value,
                IsPassword = p.IsPassword
            }).ToList();
        }
        
        private void InitRuntimeModules()
        {
            RuntimeModules.Clear();
            // Choices are branch 0 plus the layer's own branch; the extra query is skipped when
            // the layer is itself in branch 0, so those modules are not added twice.
            var runtimeModules = EntityAgent.GetLightweightEntitiesByTypeInBranch(SolneDor.Base.EntityType.EVENTINTERFACE, 0);
            if (this.LayerLightweightEntity.GetBranchID() != 0)
            {
                runtimeModules.AddRange(EntityAgent.GetLightweightEntitiesByTypeInBranch(SolneDor.Base.EntityType.EVENTINTERFACE, this.LayerLightweightEntity.GetBranchID()));
            }

            foreach (LightweightEntity runtimeModule in runtimeModules)
            {
                RuntimeModules.Add(runtimeModule);
            }
        }

        public override DataValidResult DataValid()
        {
            // A value counts as blank if it is null, empty or only whitespace; the check matters
            // only while the device is activated.
            var emptyRequiredParameters = RequiredParameters.Where(p => string.IsNullOrWhiteSpace(p.Value)).Select(p => p.Name).ToList();
            if (IsActivated && emptyRequiredParameters.Count > 0)
            {
                // Picks the singular or plural message and appends each blank parameter name on
                // its own line, so names A and B give the message, then "\nA\nB\n".
                var text = emptyRequiredParameters.Count == 1 ? Resource1.Configuration_SEI_RequiredParameter_Empty
                                                              : Resource1.Configuration_SEI_RequiredParameters_Empty;
                return new DataValidResult(false, text + "\n" + string.Join("\n", emptyRequiredParameters) + "\n");
            }
            return base.DataValid();
        }

        private void SetDeviceModifiedFlag(bool value)
        {
            // The flag is set only when the owning layer is an
            // EventInterfaceDeviceConfigLayerViewModel; with any other layer nothing happens.
            if(ConfigLayerViewModel is EventInterfaceDeviceConfigLayerViewModel evm)
            {
                evm.IsDeviceModified = value;
            }
        }

        /// <summary>
        /// Runs the base handling first, then flags the device; it serves both property setters and
        /// parameter PropertyChanged events.
        /// </summary>
        protected override void Modified(object sender, global::System.EventArgs args)
        {
            base.Modified(sender, args);
            SetDeviceModifiedFlag(true);
        }
    }
}
