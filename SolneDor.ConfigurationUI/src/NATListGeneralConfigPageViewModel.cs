/*
 * Edits a layer's NAT list as an observable collection of wrapper entries and writes the list back
 * whole. UpdateViewModel builds the wrappers from the layer's NatList and subscribes to changes on
 * the collection. The Add, Add10 and Delete commands change that same collection. Collection
 * changes, and the callback handed to each wrapper, both go through OnEntriesChange to report a
 * page change. DataValid checks the entries before UpdateEntity converts them back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class NATListGeneralConfigPageViewModel : ConfigPageViewModel
    {
        private ObservableCollection<NATListEntryWrapper> _entries;

        [PropertyChanged.DoNotNotify]
        public ObservableCollection<NATListEntryWrapper> Entries
        {
            get
            {
                return _entries;
            }
            private set
            {
                if (Equals(_entries, value))
                {
                    return;
                }
                _entries = value;
                RaisePropertyChanged(nameof(Entries));
            }
        }

        /// <summary>
        /// The empty DependencyPropertyChangedEventArgs names no property; it only signals that the
        /// page's data changed.
        /// </summary>
        void OnEntriesChange()
        {
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        private RelayCommand _add;

        [PropertyChanged.DoNotNotify]
        public RelayCommand Add
        {
            get
            {
                return _add;
            }
            private set
            {
                if (Equals(_add, value))
                {
                    return;
                }
                _add = value;
                RaisePropertyChanged(nameof(Add));
            }
        }

        private RelayCommand _add10;

        [PropertyChanged.DoNotNotify]
        public RelayCommand Add10
        {
            get
            {
                return _add10;
            }
            private set
            {
                if (Equals(_add10, value))
                {
                    return;
                }
                _add10 = value;
                RaisePropertyChanged(nameof(Add10));
            }
        }

        /// <summary>
        /// Each new wrapper gets OnEntriesChange as its callback. Once UpdateViewModel has hooked
        /// the collection handler, each Add raises its own change, so Add10 reports ten changes.
        /// </summary>
        void DoAdd(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Entries.Add(NATListEntryWrapper.CreateNew(OnEntriesChange));
            }
        }

        private RelayCommand _delete;
        [PropertyChanged.DoNotNotify]
        public RelayCommand Delete
        {
            get
            {
                return _delete;
            }
            private set
            {
                if (Equals(_delete, value))
                {
                    return;
                }
                _delete = value;
                RaisePropertyChanged(nameof(Delete));
            }
        }

        /// <summary>
        /// Survivors are copied to a separate list and filtered there. The same Entries instance is
        /// then refilled, so its CollectionChanged subscription and any bindings to it stay in
        /// place.
        /// </summary>
        void DoDelete()
        {
            List<NATListEntryWrapper> remainingElements = new List<NATListEntryWrapper>(Entries);
            remainingElements.RemoveAll(e => { return e.Delete; });
            Entries.ClearAndAddRange(remainingElements);
        }

        public NATListGeneralConfigPageViewModel()
        {
            // IgnoreModified is set for the whole setup and cleared at the end; the command
            // setters raise their change notifications inside that window.
            IgnoreModified = true;
            PageCaption = Resource1.Common_General; //Evil Hack: Main page caption has to be set sometime... we abuse the fact that pages are initialized here
            Add = new RelayCommand(OnAdd);
            Add10 = new RelayCommand(OnAdd10);
            Delete = new RelayCommand(OnDelete);
            IgnoreModified = false;
        }

        /// <summary>
        /// The layer's entity is the NAT list; its entries are edited as wrappers.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;
            // Each reload creates a fresh collection, so the handler must be attached to the new
            // instance.
            Entries = new ObservableCollection<NATListEntryWrapper>(NATListEntryWrapper.Convert(((NatList)LayerHeavyweightEntity).Entries, OnEntriesChange));
            // The handler is attached only after the collection is filled, so loading the stored
            // entries reports no change.
            Entries.CollectionChanged += OnEntriesCollectionChanged;
            IgnoreModified = false;
        }

        /// <summary>
        /// The list is stored whole, so deleted entries leave it.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            ((NatList)LayerHeavyweightEntity).Entries = NATListEntryWrapper.Convert(new List<NATListEntryWrapper>(Entries), false);
        }

        /// <summary>
        /// For each entry, the first failing check wins: a duplicate (OriginalHost, OriginalPort)
        /// key, then a blank host, then a bad port. For example, two entries with host "a" and port
        /// 80 give FindAll a count of 2 at the first one, so the key error is returned with "a" and
        /// 80. The base check runs only when every entry passes. Host matching is case-sensitive,
        /// and two null hosts count as equal.
        /// </summary>
        public override DataValidResult DataValid()
        {
            foreach (var entry in Entries)
            {
                if (Entries.FindAll(e => string.Equals(e.OriginalHost, entry.OriginalHost) && e.OriginalPort == entry.OriginalPort).Count > 1)
                {
                    return new DataValidResult(false, string.Format(Resource1.NatListKeyNotUnique, entry.OriginalHost, entry.OriginalPort));
                }
                if (string.IsNullOrWhiteSpace(entry.OriginalHost) || string.IsNullOrWhiteSpace(entry.TranslatedHost))
                {
                    return new DataValidResult(false, Resource1.Nat_EmptyAddress);
                }
                // Ports must lie in 1..65535: 0 and 65536 fail, while 1 and 65535 pass.
                if (entry.OriginalPort <= 0 || entry.OriginalPort > 65535 ||
                    entry.TranslatedPort <= 0 || entry.TranslatedPort > 65535)
                {
                    return new DataValidResult(false, Resource1.Nat_InvalidPort);
                }
            }

            return base.DataValid();
        }

        private void OnEntriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnEntriesChange();
        }

        /// <summary>
        /// The command handlers ignore their parameter.
        /// </summary>
        private void OnAdd(object obj)
        {
            DoAdd(1);
        }

        private void OnAdd10(object obj)
        {
            DoAdd(10);
        }

        private void OnDelete(object obj)
        {
            DoDelete();
        }
    }
}
