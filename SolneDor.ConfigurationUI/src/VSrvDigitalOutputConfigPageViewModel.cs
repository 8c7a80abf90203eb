/*
 * Defines the digital-output row item and the page view model that edits digital outputs for the
 * video servers held in VideoServer. UpdateViewModel first brings the entities in line with each
 * device definition's output count. It creates high and low output entities up to that count,
 * then, unless a conversion is in progress, deletes those numbered above it. It then rebuilds or
 * refreshes ItemOutputList from VideoServer.MultiDigitalOutputItems and wires each wrapper and
 * item so that edits reach OnMultiConfigValueChanged. UpdateEntity writes the wrappers'
 * multi-config values back to VideoServer in list order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI {

   /// <summary>
   /// This follows the same pattern as the input row item: every dependency property shares one
   /// static callback that forwards to the assignable PropertyChangedEvent delegate. It has no
   /// ONVIF type list and no open or closed symbols.
   /// </summary>
   public class MultiDigitalOutputItem : DependencyObject {
      public Action PropertyChangedEvent;

      public List<Tuple<DigitalOutputHigh, DigitalOutputLow>> CorrespondingEntities;

      public static void OnItemPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
         ((MultiDigitalOutputItem)source).OnItemPropertyChanged();
      }

      public void OnItemPropertyChanged() {
         if (PropertyChangedEvent != null) {
            PropertyChangedEvent();
         }
      }

      private static readonly DependencyProperty OutputNumberProperty = DependencyProperty.
         Register("OutputNumber", typeof(MultiConfigViewModel<Int64>), typeof(MultiDigitalOutputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<Int64> OutputNumber {
         get {
            return (MultiConfigViewModel<Int64>)GetValue(OutputNumberProperty);
         }
         set {
            SetValue(OutputNumberProperty, value);
         }
      }

      private static readonly DependencyProperty EnabledProperty = DependencyProperty.
         Register("Enabled", typeof(MultiConfigViewModel<bool>), typeof(MultiDigitalOutputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<bool> Enabled {
         get {
            return (MultiConfigViewModel<bool>)GetValue(EnabledProperty);
         }
         set {
            SetValue(EnabledProperty, value);
         }
      }

      private static readonly DependencyProperty NameClosedProperty = DependencyProperty.
         Register("NameClosed", typeof(MultiConfigViewModel<string>), typeof(MultiDigitalOutputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<string> NameClosed {
         get {
            return (MultiConfigViewModel<string>)GetValue(NameClosedProperty);
         }
         set {
            SetValue(NameClosedProperty, value);
         }
      }

      private static readonly DependencyProperty NameOpenProperty = DependencyProperty.
         Register("NameOpen", typeof(MultiConfigViewModel<string>), typeof(MultiDigitalOutputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<string> NameOpen {
         get {
            return (MultiConfigViewModel<string>)GetValue(NameOpenProperty);
         }
         set {
            SetValue(NameOpenProperty, value);
         }
      }

      private static readonly DependencyProperty HoldTimeProperty = DependencyProperty.
         Register("HoldTime", typeof(MultiConfigViewModel<Int64>), typeof(MultiDigitalOutputItem), new UIPropertyMetadata(OnItemPropertyChanged));

      public MultiConfigViewModel<Int64> HoldTime {
         get {
            return (MultiConfigViewModel<Int64>)GetValue(HoldTimeProperty);
         }
         set {
            SetValue(HoldTimeProperty, value);
         }
      }

   }


   public partial class VSrvDigitalOutputConfigPageViewModel : VSConfigPageViewModel {

      /// <summary>
      /// UpdateViewModel dereferences this without a null check, so it must be assigned before that
      /// call. Its VideoServers, OriginalVideoServers and DeviceDefinitions lists are indexed in
      /// parallel by the same server offset.
      /// </summary>
      public MultiVideoServerConfiguration VideoServer;
      
      public ObservableCollection<MultiConfigViewModel<MultiDigitalOutputItem>> ItemOutputList {
         get; set;
      }

      /// <summary>
      /// Uses the base page's change callback rather than the item-level one.
      /// </summary>
      private static readonly DependencyProperty NameProperty = DependencyProperty.
         Register("Name", typeof(MultiConfigViewModel<String>), typeof(VSrvDigitalOutputConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

      public MultiConfigViewModel<string> Name {
         get {
            return (MultiConfigViewModel<string>)GetValue(NameProperty);
         }
         set {
            SetValue(NameProperty, value);
         }
      }

      /// <summary>
      /// Registered without a change callback, so setting it never signals a page modification.
      /// </summary>
      private static readonly DependencyProperty IsMultiConfigProperty = DependencyProperty.
            Register("IsMultiConfig", typeof(bool), typeof(VSrvDigitalOutputConfigPageViewModel));

      public bool IsMultiConfig {
         get {
            return (bool)GetValue(IsMultiConfigProperty);
         }
         set {
            SetValue(IsMultiConfigProperty, value);
         }
      }

      private static readonly DependencyProperty LastColumnWidthProperty = DependencyProperty.
            Register("LastColumnWidth", typeof(int), typeof(VSrvDigitalOutputConfigPageViewModel));

      public int LastColumnWidth {
         get {
            return (int)GetValue(LastColumnWidthProperty);
         }
         set {
            SetValue(LastColumnWidthProperty, value);
         }
      }
      
      public VSrvDigitalOutputConfigPageViewModel() {
         PageCaption = Resource1.ConfigurationMenuSec1Con4;
      }

      
      /// <summary>
      /// IgnoreModified is raised before the base refresh and all entity reconciliation, and
      /// lowered only at the very end, so changes made while loading are not treated as user edits.
      /// </summary>
      public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified) {
         IgnoreModified = true;
         base.UpdateViewModel(entityAgent, ignoreModified);
        

         IsMultiConfig = VideoServer.IsMultiConfig;
         if (IsMultiConfig) {
            // Multi-configuration mode uses 100 for the last column, and a single configuration
            // uses 125.
            LastColumnWidth = 100;
         }
         else {
            LastColumnWidth = 125;
         }

         // Creation always runs. Deletion is skipped while ConversionInProgress is set, so surplus
         // entities survive a conversion.
         GenerateMissingOutputs();
         if (!ConversionInProgress) {
            DeleteRedundantOutputs();
         }

         if (ItemOutputList == null) {
            ItemOutputList = new ObservableCollection<MultiConfigViewModel<MultiDigitalOutputItem>>();
         }
         // The list is rebuilt only when the counts differ. With 4 wrappers and 4 items, the
         // existing wrappers are kept and refreshed in place by the loop below.
         if (ItemOutputList.Count != VideoServer.MultiDigitalOutputItems.Count) {
            ItemOutputList.Clear();
            foreach (MultiConfigEx<MultiDigitalOutputItem> viewModel in VideoServer.MultiDigitalOutputItems) {
               ItemOutputList.Add(new MultiConfigViewModel<MultiDigitalOutputItem>(viewModel));
            }
         }

         // After the check above, both collections have the same count, so indexing ItemOutputList
         // by the source count stays in range. The handlers are assigned rather than added, so
         // repeated refreshes do not stack duplicate callbacks.
         for (int i = 0; i < VideoServer.MultiDigitalOutputItems.Count; i++ ) {
            ItemOutputList[i].UpdateViewModel(VideoServer.MultiDigitalOutputItems[i]);
            ItemOutputList[i].ValueChanged = OnItemPropertyChanged;
            // Connects edits made inside an item's own dependency properties, not just changes to
            // the wrapper, to the page's modified handling.
            ItemOutputList[i].Value.PropertyChangedEvent = OnItemPropertyChanged;
         }

         IgnoreModified = false;

      }

      private static ILogger Log = LoggerFactory.GetLogger(typeof(VSrvDigitalOutputConfigPageViewModel));

      /// <summary>
      /// For each server, this counts children by type: high outputs and outputs on the channel
      /// line. It compares both counts with the device definition's NoOfOutputs. For example, with
      /// 2 device outputs and 4 high entities, it asks for deletion of every high output numbered 3
      /// or above. The first failed deletion logs a warning and stops the whole pass, leaving later
      /// servers unchanged.
      /// </summary>
      private void DeleteRedundantOutputs() {
         //------------------------------
         // remove redundant DigitalOutputHigh and DigitalOutputLow entities.
         //------------------------------
         int outputOffset = 0;
         foreach (VideoServerEntity server in VideoServer.VideoServers) {
            int numberOfHighOutputs = 0;
            foreach (HeavyweightEntity child in server.Children) {
               if (child.Type == EntityType.EntityEntityEntityHAS_DIGITAL_OUTPUTS) {
                  numberOfHighOutputs++;
               }
            }
            
            int numberOfLowOutputs = 0;

            foreach (HeavyweightEntity child in server.Children) {
               if (child.Type == EntityType.EntityEntityEntityHAS_DIGITAL_OUTPUTS_ON_CHANNEL_LINE) {
                  numberOfLowOutputs++;
               }
            }

            // outputOffset advances once per server on every path, including the skip below, so it
            // stays aligned with the VideoServers position.
            int deviceOutputCount = VideoServer.DeviceDefinitions[outputOffset].NoOfOutputs;

            // A device in the HasEncryptedAudio group whose server entity has no DeviceDefinition
            // is left untouched.
            if (VideoServer.DeviceDefinitions[outputOffset].IsMemberOfDeviceGroup(DeviceGroups.HasEncryptedAudio)
               && (null == VideoServer.VideoServers[outputOffset].DeviceDefinition)) {
               outputOffset++;
               continue;
            }

            if (numberOfHighOutputs > deviceOutputCount) {
               Error deleteHighResult = DeleteHighEntities(outputOffset, (int)(deviceOutputCount + 1));
               if (deleteHighResult != Error.OK) {
                  Log.Warn("DeleteRedundantOutputs", "DeleteHighEntities failed. " + deleteHighResult);
                  return;
               }
            }
            if (numberOfLowOutputs > deviceOutputCount) {
               Error deleteLowResult = DeleteLowEntities(outputOffset, (int)(deviceOutputCount + 1));
               if (deleteLowResult != Error.OK) {
                  Log.Warn("DeleteRedundantOutputs", "DeleteLowEntities failed. " + deleteLowResult);
                  return;
               }
            }
            outputOffset++;
         }
      }

      /// <summary>
      /// Walks a copy of Children, because removing from the list while enumerating it directly
      /// would break the loop. Each low output numbered fromNr or higher is deleted through
      /// EntityAgent first and removed locally only after that succeeds. On the first error it
      /// returns at once, so earlier deletions remain done.
      /// </summary>
      private Error DeleteLowEntities(int serverIndex, int fromNr) {
         VideoServerEntity viewModelServer = VideoServer.VideoServers[serverIndex];
         VideoServerEntity originalServer = VideoServer.OriginalVideoServers[serverIndex];

         foreach (HeavyweightEntity child in new List<HeavyweightEntity>(viewModelServer.Children)) {
            DigitalOutputLow output = child as DigitalOutputLow;
            if (null != output && output.OutputNumber >= fromNr) {
               Error err = EntityAgent.DeleteEntity(output.ID, VmsTimeout.Default);
               if (err != Error.OK) {
                  return err;
               }
               Log.Warn($"DeleteLowEntities", $"{output} deleted because it is a duplicate or no longer supported by this device");
               viewModelServer.Children.Remove(child);
            }
         }

         // The original server copy receives the same removals, without any EntityAgent call, so
         // it stays in step with the edited copy.
         foreach (HeavyweightEntity child in new List<HeavyweightEntity>(originalServer.Children)) {
            DigitalOutputLow output = child as DigitalOutputLow;
            if (null != output && output.OutputNumber >= fromNr) {
               originalServer.Children.Remove(child);
            }
         }

         return Error.OK;
      }

      /// <summary>
      /// Mirrors DeleteLowEntities for DigitalOutputHigh: a server-side delete, then a local
      /// removal, on a copied child list, stopping at the first error. The original server copy is
      /// then trimmed the same way.
      /// </summary>
      private Error DeleteHighEntities(int serverIndex, int fromNr) {
         VideoServerEntity viewModelServer = VideoServer.VideoServers[serverIndex];
         VideoServerEntity originalServer = VideoServer.OriginalVideoServers[serverIndex];

         foreach (HeavyweightEntity child in new List<HeavyweightEntity>(viewModelServer.Children)) {
            DigitalOutputHigh output = child as DigitalOutputHigh;
            if (null != output && output.OutputNumber >= fromNr) {
               Error err = EntityAgent.DeleteEntity(output.ID, VmsTimeout.Default);
               if (err != Error.OK) {
                  return err;
               }
               Log.Warn($"DeleteHighEntities", $"{output} deleted because it is a duplicate or no longer supported by this device");
               viewModelServer.Children.Remove(child);
            }
         }

         foreach (HeavyweightEntity child in new List<HeavyweightEntity>(originalServer.Children)) {
            DigitalOutputHigh output = child as DigitalOutputHigh;
            if (null != output && output.OutputNumber >= fromNr) {
               originalServer.Children.Remove(child);
            }
         }

         return Error.OK;
      }

      /// <summary>
      /// The first number to create is derived from the count of existing entities, not from their
      /// highest OutputNumber. For example, 1 existing high output on a device with 3 outputs calls
      /// CreateOutputHighEntities with start 2 and end 3. There is no encrypted-audio skip here,
      /// and the first failure logs a warning and ends the pass.
      /// </summary>
      private void GenerateMissingOutputs() {

         int outputOffset = 0;
         // Create new output entities as needed
         foreach (VideoServerEntity server in VideoServer.VideoServers) {
            int numberOfHighOutputs = 0;

            foreach (HeavyweightEntity child in server.Children) {
               if (child.Type == EntityType.EntityEntityEntityHAS_DIGITAL_OUTPUTS) {
                  numberOfHighOutputs++;
               }
            }

            int numberOfLowOutputs = 0;

            foreach (HeavyweightEntity child in server.Children) {
               if (child.Type == EntityType.EntityEntityEntityHAS_DIGITAL_OUTPUTS_ON_CHANNEL_LINE) {
                  numberOfLowOutputs++;
               }
            }

            int deviceOutputCount = VideoServer.DeviceDefinitions[outputOffset].NoOfOutputs;

            if (deviceOutputCount > numberOfHighOutputs) {
               Error actionHigh = CreateOutputHighEntities(outputOffset, (int)(numberOfHighOutputs + 1), deviceOutputCount);
               if (actionHigh != Error.OK) {
                  Log.Warn("GenerateMissingOutputs", "CreateHighEntities failed. " + actionHigh);
                  return;
               }
            }
            if (deviceOutputCount > numberOfLowOutputs) {
               Error actionLow = CreateOutputLowEntities(outputOffset, (int)(numberOfLowOutputs + 1), deviceOutputCount);
               if (actionLow != Error.OK) {
                  Log.Warn("GenerateMissingOutputs", "CreateLowEntities failed. " + actionLow);
                  return;
               }
            }
            outputOffset++;
         }
      }

      /// <summary>
      /// ItemOutputList must already exist, which requires an earlier UpdateViewModel call. The
      /// server's item list is replaced by a new one in ItemOutputList order, not merged with the
      /// old one.
      /// </summary>
      public override void UpdateEntity(IEntityAgent entityAgent) {
         base.UpdateEntity(entityAgent);
         
         List<MultiConfigEx<MultiDigitalOutputItem>> newDigitalOutputs = new List<MultiConfigEx<MultiDigitalOutputItem>>();
         foreach (MultiConfigViewModel<MultiDigitalOutputItem> viewModel in ItemOutputList) {
            newDigitalOutputs.Add(viewModel.GetMultiConfig());
         }
         VideoServer.MultiDigitalOutputItems = newDigitalOutputs;
      }

      /// <summary>
      /// This is the shared target for both the wrapper's ValueChanged and the item's
      /// PropertyChangedEvent, so either kind of edit raises the same page-level change.
      /// </summary>
      public void OnItemPropertyChanged() {
         OnMultiConfigValueChanged();
      }

   }

}
