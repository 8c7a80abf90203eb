/*
 * Holds one digital-input row of a configuration page as a WPF DependencyObject. Each setting is a
 * dependency property, and all of them register the same static change callback. That callback
 * casts the sender and calls the instance method, which invokes the PropertyChangedEvent delegate
 * if a consumer has assigned one. Most settings are typed as MultiConfigViewModel wrappers, but
 * SelectedOnvifType is a plain string. CorrespondingEntities pairs DigitalInputHigh with
 * DigitalInputLow entities, and OnvifTypes starts as an empty list that is filled from outside.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ImageResources;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI {
   public class MultiDigitalInputItem : DependencyObject {
      /// <summary>
      /// This is a plain delegate field, not an event, so assigning it replaces any earlier
      /// handler. While it is null, property changes are not reported.
      /// </summary>
      public Action PropertyChangedEvent;

      /// <summary>
      /// Nothing in this class initializes this field, so it stays null until a consumer assigns
      /// it.
      /// </summary>
      public List<Tuple<DigitalInputHigh, DigitalInputLow>> CorrespondingEntities;

      public ObservableCollection<string> OnvifTypes {
         get; set;
      }

      
      /// <summary>
      /// WPF calls this only when a property's stored value changes. Replacing a whole
      /// MultiConfigViewModel wrapper triggers it, but changing values inside the wrapper already
      /// stored does not pass through here.
      /// </summary>
      public static void OnItemPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
         ((MultiDigitalInputItem)source).OnItemPropertyChanged();
      }

      /// <summary>
      /// The null check lets the item be edited before any page has wired its PropertyChangedEvent.
      /// </summary>
      public void OnItemPropertyChanged() {
         if (PropertyChangedEvent != null) {
            PropertyChangedEvent();
         }
      }

      /// <summary>
      /// The registered name must match the CLR wrapper property for bindings to resolve. The
      /// metadata sets no default value, so the property reads null until it is assigned.
      /// </summary>
      private static readonly DependencyProperty InputNumberProperty = DependencyProperty.
         Register("InputNumber", typeof(MultiConfigViewModel<Int64>), typeof(MultiDigitalInputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<Int64> InputNumber {
         get {
            return (MultiConfigViewModel<Int64>)GetValue(InputNumberProperty);
         }
         set {
            SetValue(InputNumberProperty, value);
         }
      }

      /// <summary>
      /// Unlike the other settings, this one is a bare string, so it holds one value rather than a
      /// wrapper.
      /// </summary>
      private static readonly DependencyProperty SelectedOnvifTypeProperty = DependencyProperty.
         Register("SelectedOnvifType", typeof(string), typeof(MultiDigitalInputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public string SelectedOnvifType {
         get {
            return (string)GetValue(SelectedOnvifTypeProperty);
         }
         set {
            SetValue(SelectedOnvifTypeProperty, value);
         }
      }

      private static readonly DependencyProperty EnabledProperty = DependencyProperty.
         Register("Enabled", typeof(MultiConfigViewModel<bool>), typeof(MultiDigitalInputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<bool> Enabled {
         get {
            return (MultiConfigViewModel<bool>)GetValue(EnabledProperty);
         }
         set {
            SetValue(EnabledProperty, value);
         }
      }

      private static readonly DependencyProperty NameOpenProperty = DependencyProperty.
         Register("NameOpen", typeof(MultiConfigViewModel<string>), typeof(MultiDigitalInputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<string> NameOpen {
         get {
            return (MultiConfigViewModel<string>)GetValue(NameOpenProperty);
         }
         set {
            SetValue(NameOpenProperty, value);
         }
      }

      private static readonly DependencyProperty SymbolOpenProperty = DependencyProperty.
         Register("SymbolOpen", typeof(MultiConfigViewModel<ImageIdentifier>), typeof(MultiDigitalInputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<ImageIdentifier> SymbolOpen {
         get {
            return (MultiConfigViewModel<ImageIdentifier>)GetValue(SymbolOpenProperty);
         }
         set {
            SetValue(SymbolOpenProperty, value);
         }
      }

      private static readonly DependencyProperty NameClosedProperty = DependencyProperty.
         Register("NameClosed", typeof(MultiConfigViewModel<string>), typeof(MultiDigitalInputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<string> NameClosed {
         get {
            return (MultiConfigViewModel<string>)GetValue(NameClosedProperty);
         }
         set {
            SetValue(NameClosedProperty, value);
         }
      }

      private static readonly DependencyProperty SymbolClosedProperty = DependencyProperty.
         Register("SymbolClosed", typeof(MultiConfigViewModel<ImageIdentifier>), typeof(MultiDigitalInputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<ImageIdentifier> SymbolClosed {
         get {
            return (MultiConfigViewModel<ImageIdentifier>)GetValue(SymbolClosedProperty);
         }
         set {
            SetValue(SymbolClosedProperty, value);
         }
      }

      private static readonly DependencyProperty DeadTimeProperty = DependencyProperty.
         Register("DeadTime", typeof(MultiConfigViewModel<Int64>), typeof(MultiDigitalInputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<Int64> DeadTime {
         get {
            return (MultiConfigViewModel<Int64>)GetValue(DeadTimeProperty);
         }
         set {
            SetValue(DeadTimeProperty, value);
         }
      }

      
      /// <summary>
      /// Only OnvifTypes is created here. Every dependency property and CorrespondingEntities stay
      /// null until they are set.
      /// </summary>
      public MultiDigitalInputItem() {
         OnvifTypes = new ObservableCollection<string>();
      }

   }

}
