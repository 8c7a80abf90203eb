/*
 * Provides a bindable list with a single selection, built on MVVM Light's ObservableObject, whose
 * Set updates a field and raises PropertyChanged only when the value differs. Elements is assigned
 * only in the constructors, so callers change its contents rather than the collection itself.
 * Selecting a different item raises PropertyChanged and then SelectionChanged with the new item.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolneDor.Controls
{
    public class GenericListViewModel<T> : ObservableObject
    {
        private ObservableCollection<T> _elements;
        private T _selectedItem;

        public ObservableCollection<T> Elements
        {
            get
            {
                return this._elements;
            }
            // ElementsChanged fires only when a new collection is assigned, not when items are
            // added or removed. Each constructor sets Elements before attaching handlers, so that
            // assignment reaches no handler passed in.
            private set
            {
                if(Set(ref this._elements, value, "Elements"))
                {
                    this.OnElementsChanged();
                }
            }
        }

        public T SelectedItem
        {
            get
            {
                return this._selectedItem;
            }
            set
            {
                // Reassigning the current item makes Set return false, so no event is raised.
                if(Set(ref this._selectedItem, value, "SelectedItem"))
                {
                    if (this.SelectionChanged != null)
                    {
                        this.SelectionChanged(this.SelectedItem);
                    }
                }
            }
        }

        public event Action<T> SelectionChanged;

        public event Action ElementsChanged;

        public GenericListViewModel()
        {
            Elements = new ObservableCollection<T>();
        }

        /// <summary>
        /// The list's items are copied, so later changes to the list are not reflected here.
        /// </summary>
        public GenericListViewModel(List<T> elements)
        {
            Elements = new ObservableCollection<T>(elements);
        }

        public GenericListViewModel(Action<T> selectionChanged, Action elementsChanged)
        {
            Elements = new ObservableCollection<T>();
            SelectionChanged = selectionChanged;
            ElementsChanged = elementsChanged;
        }

        public GenericListViewModel(List<T> elements, Action<T> selectionChanged, Action elementsChanged)
        {
            Elements = new ObservableCollection<T>(elements);
            SelectionChanged = selectionChanged;
            ElementsChanged = elementsChanged;
        }

        private void OnElementsChanged()
        {
            if(this.ElementsChanged != null)
            {
                this.ElementsChanged();
            }
        }
    }
}
