/*
 * Shows an SPS's input children as an editable list of wrappers and lets the user add or remove
 * them. UpdateViewModel reads the SPSInputOn and SPSInputOff children, sorts each by InputNumber,
 * and builds the Inputs collection and the Add, Add10 and Delete commands from them. Any change to
 * the collection, or to a wrapper through its callback, calls OnPagePropertyChanged. The entity is
 * never written here; the SPS layer's SaveConfiguration reads Inputs when saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.SPS
{
    /// <summary>
    /// Viewmodel for SPS inputs.
    /// </summary>
    public class SPSInputsConfigPageViewModel : ConfigPageViewModel
    {
        #region fields

        private ObservableCollection<SPSInputWrapper> _inputs;
        private RelayCommand _add;
        private RelayCommand _add10;
        private RelayCommand _delete;

        #endregion

        #region properties

        /// <summary>
        /// The cast requires this page to sit inside an SPSConfigLayerViewModel; under any other
        /// layer it throws InvalidCastException.
        /// </summary>
        public bool CanCreateDeleteInputs
        {
            get
            {
                return ((SPSConfigLayerViewModel)ConfigLayerViewModel).CanCreateDeleteInputsOutputs;
            }
        }

        public ObservableCollection<SPSInputWrapper> Inputs
        {
            get { return _inputs; }
            private set
            {
                if (Equals(_inputs, value))
                {
                    return;
                }

                _inputs = value;
                RaisePropertyChanged("Inputs");
            }
        }

        /// <summary>
        /// Passed to every wrapper and hooked to CollectionChanged, so both edits and list changes
        /// flag the page as changed.
        /// </summary>
        private void OnInputsChange()
        {
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        #endregion

        #region commands

        public RelayCommand Add
        {
            get { return _add; }
            private set
            {
                if (Equals(_add, value))
                {
                    return;
                }

                _add = value;
                RaisePropertyChanged("Add");
            }
        }

        public RelayCommand Add10
        {
            get { return _add10; }
            private set
            {
                if (Equals(_add10, value))
                {
                    return;
                }

                _add10 = value;
                RaisePropertyChanged("Add10");
            }
        }

        /// <summary>
        /// New inputs are numbered after the current count, so Add10 on three inputs creates
        /// numbers 4 through 13, one collection change each.
        /// </summary>
        private void DoAdd(int count)
        {
            if (!CanCreateDeleteInputs)
            {
                return;
            }

            for (int i = 0; i < count; ++i)
            {
                Inputs.Add(SPSInputWrapper.CreateNew(Inputs.Count + 1, CanCreateDeleteInputs, OnInputsChange));
            }
        }

        public RelayCommand Delete
        {
            get { return _delete; }
            private set
            {
                if (Equals(_delete, value))
                {
                    return;
                }

                _delete = value;
                RaisePropertyChanged("Delete");
            }
        }

        /// <summary>
        /// Drops every wrapper flagged Delete and renumbers the rest from 1 with no gaps; for
        /// inputs 1, 2, 3, 4 with 2 flagged, the old 1, 3 and 4 become 1, 2 and 3.
        /// </summary>
        private void DoDelete()
        {
            if (!CanCreateDeleteInputs)
            {
                return;
            }

            List<SPSInputWrapper> newInputs = new List<SPSInputWrapper>(Inputs);
            newInputs.RemoveAll(i => i.Delete);

            int inputNumber = 0;
            newInputs.ForEach(i => i.InputNumber = ++inputNumber);

            // The contents are replaced on the same collection instance, so the CollectionChanged
            // handler set in UpdateViewModel stays attached.
            Inputs.ClearAndAddRange(newInputs);
        }

        #endregion

        /// <summary>
        /// The caption is set while IgnoreModified is true.
        /// </summary>
        public SPSInputsConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_SPS_Inputs;
            IgnoreModified = false;
        }

        /// <summary>
        /// Rebuilds the collection and all three commands on each call, all while IgnoreModified is
        /// true.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            List<SPSInputOn> on = ((SolneDor.BusinessLogic.HeavyweightEntities.SPS)LayerHeavyweightEntity).Children.FindAll(e => e is SPSInputOn)
                .ConvertAll(e => (SPSInputOn) e);
            List<SPSInputOff> off = ((SolneDor.BusinessLogic.HeavyweightEntities.SPS)LayerHeavyweightEntity).Children.FindAll(e => e is SPSInputOff)
                .ConvertAll(e => (SPSInputOff) e);

            // Each list is ordered by ascending InputNumber before both lists are merged into one
            // wrapper list.
            on.Sort((spsion1, spsion2) => spsion1.InputNumber - spsion2.InputNumber);
            off.Sort((spsioff1, spsioff2) => spsioff1.InputNumber - spsioff2.InputNumber);

            List<SPSInputWrapper> inputs = SPSInputWrapper.Convert(on, off, CanCreateDeleteInputs, OnInputsChange);

            // A new collection is made on each update, so only the newest collection reports
            // changes to this page.
            Inputs = new ObservableCollection<SPSInputWrapper>(inputs);
            Inputs.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs args)
            {
                OnInputsChange();
            };

            Add = new RelayCommand(delegate(object obj)
            {
                DoAdd(1);
            });
            Add10 = new RelayCommand(delegate(object obj)
            {
                DoAdd(10);
            });
            Delete = new RelayCommand(delegate(object obj)
            {
                DoDelete();
            });

            IgnoreModified = false;
        }

        /// <summary>
        /// Left empty because SPSConfigLayerViewModel.SaveConfiguration converts and saves Inputs
        /// itself.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // all is done inside the layerviewmodel
        }
    }
}
