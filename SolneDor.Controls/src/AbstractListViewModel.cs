/*
 * Base for a list view model that owns an observable collection of entry view models and a
 * SelectedEntry dependency property, and sends both kinds of change into one overridable OnChange
 * hook. Adding, removing or replacing elements raises CollectionChanged, which the constructor
 * wires to OnChange. Setting SelectedEntry runs the static metadata callback, which casts the
 * sender back and calls the same hook.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Collections.Specialized;
using SolneDor.Base;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolneDor.Controls
{
	public abstract class AbstractListViewModel<T> : DependencyObject, INotifyPropertyChanged
		where T : AbstractViewModel
	{
		#region Properties

		public ObservableCollection<T> Elements { get; private set; }

		#endregion Properties

		public AbstractListViewModel()
		{
			Elements = new ObservableCollection<T>();

			// Elements has a private setter and is assigned only here, so this one subscription
			// stays on the same collection for the object's life.
			Elements.CollectionChanged += ElementsChanged;
		}

		#region Functions

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Stores a plain (not dependency) property's new value and raises PropertyChanged; false
		/// when the value is unchanged.
		/// </summary>
		protected bool Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<TValue>.Default.Equals(field, value))
				return false;
			field = value;
			RaisePropertyChanged(propertyName);
			return true;
		}
		
		private void ElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnChange();
		}

		public T SelectedEntry
		{
			get { return (T)GetValue(SelectedEntryProperty); }
			set { SetValue(SelectedEntryProperty, value); }
		}
	
		public static readonly DependencyProperty SelectedEntryProperty =
				DependencyProperty.Register("SelectedEntry", typeof(T), typeof(AbstractListViewModel<T>),
				new UIPropertyMetadata(OnChange));

		protected static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			AbstractListViewModel<T> info = (AbstractListViewModel<T>)source;
			info.OnChange();
		}
		protected virtual void OnChange()
		{
		}


		public void ClearAndDisposeElements()
		{
			// Removes from the end one at a time, so each removal raises its own CollectionChanged
			// and OnChange, and each element is already out of the list when it is disposed. Each
			// element is cast to IDisposable, and the cast throws for any T that does not
			// implement it.
			while (Elements.Count>0)
			{
				T element = this.Elements[this.Elements.Count - 1];
				this.Elements.RemoveAt(this.Elements.Count-1);
				((IDisposable)element).Dispose();
			}
		}
		#endregion
	}
}
