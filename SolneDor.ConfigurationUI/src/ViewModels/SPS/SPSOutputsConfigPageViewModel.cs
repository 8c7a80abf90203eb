/*
 * Shows an SPS's output children as an editable list of wrappers with add, add-ten and delete
 * commands. Each UpdateViewModel call gathers the SPSOutputOn and SPSOutputOff children, orders
 * each by OutputNumber, and rebuilds Outputs and the commands. Collection changes and wrapper
 * edits both end in OnPagePropertyChanged. Nothing is written to the entity here; the owning SPS
 * layer reads Outputs during SaveConfiguration.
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
    /// Viewmodel for SPS outputs.
    /// </summary>
    public class SPSOutputsConfigPageViewModel : ConfigPageViewModel
    {
        #region fields

        private ObservableCollection<SPSOutputWrapper> _outputs;

        private RelayCommand _add;
        private RelayCommand _add10;
        private RelayCommand _delete;

        #endregion

        #region properties

        /// <summary>
        /// The page must be hosted by an SPSConfigLayerViewModel, or this cast throws
        /// InvalidCastException.
        /// </summary>
        public bool CanCreateDeleteOutputs
        {
            get
            {
                return ((SPSConfigLayerViewModel)ConfigLayerViewModel).CanCreateDeleteInputsOutputs;
            }
        }

        public ObservableCollection<SPSOutputWrapper> Outputs
        {
            get { return _outputs; }
            private set
            {
                if (Equals(_outputs, value))
                {
                    return;
                }

                _outputs = value;
                RaisePropertyChanged("Outputs");
            }
        }

        /// <summary>
        /// Wrappers call this on edits, and the collection handler calls it on adds and removals.
        /// </summary>
        private void OnOutputsChange()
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
        /// Numbers continue from the current count, so with five outputs Add creates number 6 and
        /// Add10 creates 6 through 15.
        /// </summary>
        private void DoAdd(int count)
        {
            if (!CanCreateDeleteOutputs)
            {
                return;
            }

            for (int i = 0; i < count; ++i)
            {
                // Each Add raises CollectionChanged, so the page reports a change once per new
                // output.
                Outputs.Add(SPSOutputWrapper.CreateNew(Outputs.Count + 1, CanCreateDeleteOutputs, OnOutputsChange));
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
        /// Removes outputs flagged Delete and renumbers the survivors 1..n; for outputs 1, 2, 3
        /// with 1 flagged, the old 2 and 3 become 1 and 2.
        /// </summary>
        private void DoDelete()
        {
            if (!CanCreateDeleteOutputs)
            {
                return;
            }

            List<SPSOutputWrapper> newOutputs = new List<SPSOutputWrapper>(Outputs);
            newOutputs.RemoveAll(o => o.Delete);

            int outputNumber = 0;
            newOutputs.ForEach(o => o.OutputNumber = ++outputNumber);

            // Filling the existing collection rather than assigning a new one keeps its change
            // handler working.
            Outputs.ClearAndAddRange(newOutputs);
        }

        #endregion

        public SPSOutputsConfigPageViewModel()
        {
            IgnoreModified = true;
            // The caption is assigned while IgnoreModified is true.
            PageCaption = Resource1.Configuration_SPS_Outputs;
            IgnoreModified = false;
        }

        /// <summary>
        /// Replaces the collection and the three commands each time, all while IgnoreModified is
        /// true.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            List<SPSOutputOn> on = ((SolneDor.BusinessLogic.HeavyweightEntities.SPS)LayerHeavyweightEntity).Children.FindAll(e => e is SPSOutputOn)
                .ConvertAll(e => (SPSOutputOn) e);
            List<SPSOutputOff> off = ((SolneDor.BusinessLogic.HeavyweightEntities.SPS)LayerHeavyweightEntity).Children.FindAll(e => e is SPSOutputOff)
                .ConvertAll(e => (SPSOutputOff) e);

            // Both lists are sorted by ascending OutputNumber before being merged into one wrapper
            // list.
            on.Sort((spsoon1, spsoon2) => spsoon1.OutputNumber - spsoon2.OutputNumber);
            off.Sort((spsooff1, spsooff2) => spsooff1.OutputNumber - spsooff2.OutputNumber);

            List<SPSOutputWrapper> outputs = SPSOutputWrapper.Convert(on, off, CanCreateDeleteOutputs, OnOutputsChange);

            // Each update creates a fresh collection, and only that collection's changes are
            // forwarded to the page.
            Outputs = new ObservableCollection<SPSOutputWrapper>(outputs);
            Outputs.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs args)
            {
                OnOutputsChange();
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
        /// Empty because the SPS layer's SaveConfiguration writes the outputs from this page's
        /// wrappers.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // all is done inside the layerviewmodel
        }
    }
}
