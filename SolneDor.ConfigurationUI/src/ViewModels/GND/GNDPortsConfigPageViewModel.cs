/*
 * Lists the GND child entities of one port type as numbered view models that the page can add to,
 * delete from and validate. UpdateViewModel loads the ports of type TPort from the layer's
 * GNDEntity, sorts them by Number and fills Items. The Add, Add10 and Delete commands edit Items
 * and keep the numbering consecutive. OnItemChange handles each item's property changes: it
 * applies shift-click ranges to the Enabled and Delete flags and reports the remaining changes
 * through OnPagePropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ConfigurationUI.ViewModels.GND
{
    /// <summary>
    /// Base class for configuration pages to view and edit gnd ports
    /// </summary>
    /// <typeparam name="TPort">Type of port, must be publicly available and have a parameter less constructor</typeparam>
    /// <typeparam name="TPortViewModel"></typeparam>
    public abstract class GNDPortsConfigPageViewModel<TPort, TPortViewModel>
        : ConfigPageViewModel
        where TPort : HeavyweightEntity, IGNDPort, new()
        where TPortViewModel : GNDPortViewModel<TPort>, new()
    {
        /// <summary>
        /// Anchor rows for a shift-click range. Setting one anchor clears the other, so a range
        /// extends only from the last row clicked in the same column.
        /// </summary>
        private TPortViewModel _lastEnabledChanged;
        private TPortViewModel _lastDeleteChanged;
        /// <summary>
        /// Guards the range loops: each assignment inside a loop raises PropertyChanged and
        /// re-enters OnItemChange, and this flag stops those nested calls from starting another
        /// range or moving the anchor.
        /// </summary>
        private bool _isMultiSelect;

        /// <summary>
        /// Workaround to get shortkeys on multiselect in the page; we are not allowed to modify the base class. 
        /// And there seems to be no other way to get the shiftdown state
        /// </summary>
        public bool IsShiftDown { get; set; }

        /// <summary>
        /// A plain click moves the anchor. A click with IsShiftDown copies the anchor's value to
        /// every row between the anchor and the clicked row, inclusive, and leaves the anchor where
        /// it was.
        /// </summary>
        private void OnItemChange(object sender, PropertyChangedEventArgs args)
        {
            int pos = Items.IndexOf((TPortViewModel)sender);
            if (args.PropertyName == "Enabled" && !_isMultiSelect)
            {
                // With no anchor, IndexOf(null) finds nothing and gives -1, so the click is
                // treated as plain.
                int posLast = Items.IndexOf(_lastEnabledChanged);
                if (IsShiftDown && posLast != -1 && _lastEnabledChanged != null)
                {
                    _isMultiSelect = true;
                    // For example, with the anchor at index 2, a shift-click at 5 sets rows 2 to 5
                    // and a shift-click at 0 sets rows 2 down to 0.
                    if (pos < posLast)
                    {
                        for (int i = posLast; i >= pos; i--)
                        {
                            Items[i].Enabled = _lastEnabledChanged.Enabled;
                        }
                    }
                    else
                    {
                        for (int i = posLast; i <= pos; i++)
                        {
                            Items[i].Enabled = _lastEnabledChanged.Enabled;
                        }
                    }
                    _isMultiSelect = false;
                }
                else
                {
                    _lastEnabledChanged = (TPortViewModel)sender;
                    _lastDeleteChanged = null;
                }
            }
            // Delete changes return before OnPagePropertyChanged because they only mark rows; the
            // page changes when DoDelete rewrites Items.
            if (args.PropertyName == "Delete")
            {
                if(!_isMultiSelect)
                {
                    int posLast = Items.IndexOf(_lastDeleteChanged);
                    if (IsShiftDown && posLast != -1 && _lastDeleteChanged != null)
                    {
                        _isMultiSelect = true;
                        if (pos < posLast)
                        {
                            for (int i = posLast; i >= pos; i--)
                            {
                                Items[i].Delete = _lastDeleteChanged.Delete;
                            }
                        }
                        else
                        {
                            for (int i = posLast; i <= pos; i++)
                            {
                                Items[i].Delete = _lastDeleteChanged.Delete;
                            }
                        }
                        _isMultiSelect = false;
                        return;
                    }
                    _lastDeleteChanged = (TPortViewModel)sender;
                    _lastEnabledChanged = null;
                }
                return;
            }
            // Reached for Enabled changes, including the nested ones from a range loop, and for
            // every other property.
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        /// <summary>
        /// Command to add a new gnd port
        /// </summary>
        public RelayCommand Add { get; }

        /// <summary>
        /// Command to add a 10 new gnd ports
        /// </summary>
        public RelayCommand Add10 { get; }

        /// <summary>
        /// Each new item gets Count + 1, so numbering stays 1-based and continuous as long as Items
        /// already is.
        /// </summary>
        private void DoAdd(int count)
        {
            for (int i = 0; i < count; i++)
            {
                var item = new TPortViewModel
                {
                    Number = Items.Count + 1
                };
                // The handler is attached before the item joins Items, so shift-click ranges cover
                // added rows too.
                item.PropertyChanged += OnItemChange;
                Items.Add(item);
            }
        }

        /// <summary>
        /// Command to delete selected gnd ports
        /// </summary>
        public RelayCommand Delete { get; }

        /// <summary>
        /// Works on a copy, then renumbers the rows that remain in list order and replaces the
        /// contents in one step. For example, rows 1 to 4 with row 2 marked become rows 1, 2 and 3.
        /// </summary>
        private void DoDelete()
        {
            var temp = new List<TPortViewModel>(Items);
            temp.RemoveAll((TPortViewModel i) => i.Delete);

            int lNumber = 0;
            temp.ForEach((i) => { i.Number = ++lNumber; });

            Items.ClearAndAddRange(temp);
        }

        /// <summary>
        /// List of all gnd ports that can be edited
        /// </summary>
        public ObservableCollection<TPortViewModel> Items { get; } = new ObservableCollection<TPortViewModel>();

        /// <summary>
        /// Default constructor
        /// </summary>
        protected GNDPortsConfigPageViewModel()
        {
            IgnoreModified = true;

            Add = new RelayCommand(obj =>
            {
                DoAdd(1);
            });

            Add10 = new RelayCommand(obj =>
            {
                DoAdd(10);
            });

            Delete = new RelayCommand(obj => { DoDelete(); });

            // Every add, remove or clear of Items reports a page change.
            Items.CollectionChanged += (sender, args) => OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));

            IgnoreModified = false;
        }

        /// <summary>
        /// See <see cref="ConfigPageViewModel.UpdateViewModel"/>
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;

            // Throws if LayerHeavyweightEntity is not a GNDEntity. Only children of the exact port
            // type TPort, or types derived from it, are kept.
            List<TPort> lGNDPorts =
                ((GNDEntity)LayerHeavyweightEntity).Children
                    .FindAll(e => e is TPort)
                    .ConvertAll(e => (TPort)e);

            // Sorts ascending by Number.
            lGNDPorts.Sort((gndi1, gndi2) => gndi1.Number - gndi2.Number);

            // OnItemChange is passed to the conversion along with the port list.
            IEnumerable<TPortViewModel> lGNDPortViewModels =
                lGNDPorts.Convert<TPort, TPortViewModel>(OnItemChange);

            // Replacing the contents raises collection events while IgnoreModified is true.
            Items.Clear();
            Items.AddRange(lGNDPortViewModels);

            IgnoreModified = false;
        }

        /// <summary>
        /// See <see cref="ConfigPageViewModel.DataValid"/>
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    // Items of Type 1 must have Text that StringUtils.IfHex accepts, and this
                    // check runs before the port rule below.
                    if (item.Type == 1)
                    {
                        if (!StringUtils.IfHex(item.Text))
                        {
                            return new DataValidResult(false);
                        }
                    }

                    // The first disabled item with Port 0 ends validation as valid, so rows after
                    // it are never checked.
                    if (item.Port == 0 && !item.Enabled)
                    {
                        //Empty Rule after last port
                        return new DataValidResult(true);
                    }
                    else if (!item.Port.IsValidPort())
                    {
                        return new DataValidResult(false);
                    }
                }
                return new DataValidResult(true);
            }
            else
            {
                return new DataValidResult(true);
            }
        }
    }
}
