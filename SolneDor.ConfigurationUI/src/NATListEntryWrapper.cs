/*
 * Adapts a NAT list entry into a WPF DependencyObject so that its original and translated host and
 * port, plus a Delete flag, can be bound and edited. Every dependency property is registered with
 * the same change handler, which forwards to a callback supplied by the caller and marks the
 * wrapper as changed. Wrappers come from CreateNew, which builds a blank one flagged as new, or
 * from Convert over existing NatListEntry items. The reverse Convert rebuilds NatListEntry
 * objects, optionally only from new or edited wrappers. Constructors fill the properties before
 * storing the callback, so initial values neither fire it nor count as edits.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
	public class NATListEntryWrapper : DependencyObject
	{
		#region Dependency Properties
		
		public static readonly DependencyProperty OriginalHostProperty =
			DependencyProperty.Register("OriginalHost", typeof(string), typeof(NATListEntryWrapper),
			new UIPropertyMetadata(string.Empty, OnChange));

		/// <summary>
		/// Ports default to -1 and the constructors overwrite them (with 0 for a new entry), so the
		/// change handler does run during construction, but at that point no callback is stored
		/// yet.
		/// </summary>
		public static readonly DependencyProperty OriginalPortProperty =
			DependencyProperty.Register("OriginalPort", typeof(int), typeof(NATListEntryWrapper),
			new UIPropertyMetadata(-1, OnChange));

		public static readonly DependencyProperty TranslatedHostProperty =
			DependencyProperty.Register("TranslatedHost", typeof(string), typeof(NATListEntryWrapper),
			new UIPropertyMetadata(string.Empty, OnChange));

		public static readonly DependencyProperty TranslatedPortProperty =
			DependencyProperty.Register("TranslatedPort", typeof(int), typeof(NATListEntryWrapper),
			new UIPropertyMetadata(-1, OnChange));

		/// <summary>
		/// Delete shares the change handler, so ticking it also marks the wrapper changed and
		/// notifies the owner.
		/// </summary>
		public static readonly DependencyProperty DeleteProperty =
			DependencyProperty.Register("Delete", typeof(bool), typeof(NATListEntryWrapper),
			new UIPropertyMetadata(false, OnChange));

		#endregion Dependency Properties

		#region Properties

		public string OriginalHost
		{
			get
			{
				return (string)GetValue(OriginalHostProperty);
			}
			set
			{
				SetValue(OriginalHostProperty, value);
			}
		}
		public int OriginalPort
		{
			get
			{
				return (int)GetValue(OriginalPortProperty);
			}
			set
			{
				SetValue(OriginalPortProperty, value);
			}
		}
		public string TranslatedHost
		{
			get
			{
				return (string)GetValue(TranslatedHostProperty);
			}
			set
			{
				SetValue(TranslatedHostProperty, value);
			}
		}
		public int TranslatedPort
		{
			get
			{
				return (int)GetValue(TranslatedPortProperty);
			}
			set
			{
				SetValue(TranslatedPortProperty, value);
			}
		}
		public bool Delete
		{
			get
			{
				return (bool)GetValue(DeleteProperty);
			}
			set
			{
				SetValue(DeleteProperty, value);
			}
		}


		private bool _new;
		private bool _changed;

		#endregion Properties

		#region Callback

		/// <summary>
		/// Stays null until the end of a constructor; while it is null, OnChange neither notifies
		/// anyone nor sets _changed.
		/// </summary>
		private Action _onChangeCallback;

        #endregion

		#region Private API

		private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var entry = (source as NATListEntryWrapper);
			entry.OnChange();
		}

		private void OnChange()
		{
			if (_onChangeCallback != null)
			{
				_onChangeCallback();
				_changed = true;
			}
		}

		#endregion Private API

		#region New

		private NATListEntryWrapper(Action onChange)
		{
			_new = true;
			OriginalHost = string.Empty;
			OriginalPort = 0;
			TranslatedHost = string.Empty;
			TranslatedPort = 0;
            _onChangeCallback = onChange;
		}

		#endregion New

		#region Wrap Existing 

		private NATListEntryWrapper(NatListEntry entry, Action onChange)
		{
			_new = false;
			OriginalHost = entry.OriginalAddress.Host;
			OriginalPort = entry.OriginalAddress.Port;
			TranslatedHost = entry.TranslatedAddress.Host;
			TranslatedPort = entry.TranslatedAddress.Port;
            _onChangeCallback = onChange;
		}

		private NatListEntry ToNATListEntry()
		{
			// Builds new address objects from the current property values; the Delete flag is not
			// carried over into the result.
			ServerAddress originalAddress = new ServerAddress(OriginalHost, OriginalPort);
			ServerAddress translatedAddress = new ServerAddress(TranslatedHost, TranslatedPort);
			
			return new NatListEntry(originalAddress, translatedAddress);
		}

		#endregion Wrap Existing

		#region Create API

		public static NATListEntryWrapper CreateNew(Action onChange)
		{
			return new NATListEntryWrapper(onChange);
		}

		public static List<NATListEntryWrapper> Convert(List<NatListEntry> entries, Action onChange)
		{
			return entries.ConvertAll(e => new NATListEntryWrapper(e, onChange));
		}

		/// <summary>
		/// With onlyNewOrChanged false every wrapper is returned. With true, only wrappers created
		/// by CreateNew or edited after construction are returned. The Delete flag is not checked
		/// here, so entries marked for deletion are still included.
		/// </summary>
		public static List<NatListEntry> Convert(List<NATListEntryWrapper> entries, bool onlyNewOrChanged)
		{
			return entries.FindAll(e => (!onlyNewOrChanged) || e._new || e._changed).
				ConvertAll(e => e.ToNATListEntry());
		}
		#endregion Create API
	}
}
