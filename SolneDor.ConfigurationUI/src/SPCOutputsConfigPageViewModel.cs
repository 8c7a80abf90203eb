/*
 * Backs the configuration page for the outputs of an SPC device. UpdateViewModel collects the
 * device's DigitalOutputHigh and DigitalOutputLow children, pairs them into SPCOutputWrapper rows
 * and exposes them through Outputs. Edits to any row or to the collection itself call
 * OnOutputsChange, which reports a page property change through OnPagePropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class SPCOutputsConfigPageViewModel : ConfigPageViewModel
    {
        private ObservableCollection<SPCOutputWrapper> _outputs;

        #region Properties

        public ObservableCollection<SPCOutputWrapper> Outputs
        {
            get
            {
                return this._outputs;
            }
            private set
            {
                // Equal references are ignored, so reassigning the same collection raises no
                // PropertyChanged.
                if (object.Equals(this._outputs, value))
                {
                    return;
                }
                this._outputs = value;
                this.RaisePropertyChanged("Outputs");
            }
        }
        #endregion

        #region Constructors
        public SPCOutputsConfigPageViewModel()
        {
            // IgnoreModified is set while the caption is assigned and cleared afterwards.
            this.IgnoreModified = true;
            this.PageCaption = Resource1.Configuration_SPS_Outputs;
            this.IgnoreModified = false;
        }
        #endregion

        #region Methods

        #region ViewModel <-> Entity Mapping

        //--------------- ViewModel <-> Entity Mapping ---------------

        private void OnOutputsChange()
        {
            // Every row edit and collection change funnels here with empty event args.
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // IgnoreModified stays set for the whole rebuild and is cleared at the end.
            this.IgnoreModified = true;

            // The layer entity is cast directly to SPCDevice, so any other type throws here; the
            // children are filtered by runtime type and then cast.
            List<DigitalOutputHigh> spoons = ((SPCDevice)this.LayerHeavyweightEntity).Children
                .FindAll(delegate (HeavyweightEntity e) { return e is DigitalOutputHigh; })
                .ConvertAll<DigitalOutputHigh>(delegate (HeavyweightEntity e) { return ((DigitalOutputHigh)e); });

            List<DigitalOutputLow> spoffs = ((SPCDevice)this.LayerHeavyweightEntity).Children
                .FindAll(delegate (HeavyweightEntity e) { return e is DigitalOutputLow; })
                .ConvertAll<DigitalOutputLow>(delegate (HeavyweightEntity e) { return ((DigitalOutputLow)e); });

            // Subtracting output numbers orders ascending, e.g. numbers 3 and 1 compare as 2,
            // placing 1 first.
            spoons.Sort(delegate (DigitalOutputHigh spsoon1, DigitalOutputHigh spsoon2)
            {
                return spsoon1.OutputNumber - spsoon2.OutputNumber;
            });

            spoffs.Sort(delegate (DigitalOutputLow spsooff1, DigitalOutputLow spsooff2)
            {
                return spsooff1.OutputNumber - spsooff2.OutputNumber;
            });

            List<SPCOutputWrapper> spows = SPCOutputWrapper.Convert(spoons, spoffs, OnOutputsChange);
            // A new collection is built on each update; the handler is attached after
            // construction, so the initial fill raises no change.
            this.Outputs = new ObservableCollection<SPCOutputWrapper>(spows);
            this.Outputs.CollectionChanged += delegate (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) { OnOutputsChange(); };

            this.IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
        }
        #endregion
        #endregion
    }
}
