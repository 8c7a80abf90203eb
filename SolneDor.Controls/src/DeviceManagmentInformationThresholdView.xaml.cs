/*
 * Collects optional recording and network thresholds in a dialog. Button_Click confirms the
 * dialog. The caller then calls GetThresholds, which reads each text box and turns every entry
 * that parses into a Threshold. Blank or unparsable boxes are skipped rather than given defaults,
 * so the list can be empty. Threshold pairs a ThresholdType with a boxed value whose runtime type
 * depends on the type: float for frame rates and packet loss, TimeSpan for gaps, int for dropped
 * frames.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SolneDor.Base.Configuration;
using SolneDor.ImageResources;
using SolneDor.Base;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for DeviceManagementInformationThresholdView.xaml
    /// </summary>
    public partial class DeviceManagementInformationThresholdView : Window
    {
        public DeviceManagementInformationThresholdView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

        /// <summary>
        /// float.TryParse and int.TryParse use the current culture here, so the accepted decimal
        /// separator depends on system settings.
        /// </summary>
        public List<Threshold> GetThresholds()
        {
            List<Threshold> Thresholds = new List<Threshold>();
            string input;
            float standardMinFrameRate;
            float standardMaxFrameRate;
            int standardMaxGaps;
            float alarmMinFrameRate;
            float alarmMaxFrameRate;
            int alarmMaxGaps;
            int maxFramesDropped;
            float maxPacketLossRatio;

            input = StandardMinFrameRateInput.Text;
            // A missing or unparsable entry simply adds no threshold of this type.
            if (!String.IsNullOrWhiteSpace(input) && float.TryParse(input, out standardMinFrameRate))
                Thresholds.Add(new Threshold(ThresholdType.StandardRecordingMinFrameRate, standardMinFrameRate));
            input = StandardMaxFrameRateInput.Text;
            if (!String.IsNullOrWhiteSpace(input) && float.TryParse(input, out standardMaxFrameRate))
                Thresholds.Add(new Threshold(ThresholdType.StandardRecordingMaxFrameRate, standardMaxFrameRate));
            input = StandardMaxGapsInput.Text;
            // Gaps are entered as whole minutes. For example, "15" becomes
            // TimeSpan.FromMinutes(15), while "1.5" fails int.TryParse and is dropped.
            if (!String.IsNullOrWhiteSpace(input) && int.TryParse(input, out standardMaxGaps))
                Thresholds.Add(new Threshold(ThresholdType.StandardRecordingMaxGapsDuration, TimeSpan.FromMinutes(standardMaxGaps)));
            input = AlarmMinFrameRateInput.Text;
            if (!String.IsNullOrWhiteSpace(input) && float.TryParse(input, out alarmMinFrameRate))
                Thresholds.Add(new Threshold(ThresholdType.AlarmRecordingMinFrameRate, alarmMinFrameRate));
            input = AlarmMaxFrameRateInput.Text;
            if (!String.IsNullOrWhiteSpace(input) && float.TryParse(input, out alarmMaxFrameRate))
                Thresholds.Add(new Threshold(ThresholdType.AlarmRecordingMaxFrameRate, alarmMaxFrameRate));
            input = AlarmMaxGapsInput.Text;
            if (!String.IsNullOrWhiteSpace(input) && int.TryParse(input, out alarmMaxGaps))
                Thresholds.Add(new Threshold(ThresholdType.AlarmRecordingMaxGapsDuration, TimeSpan.FromMinutes(alarmMaxGaps)));
            input = MaxFramesDroppedInput.Text;
            // Dropped frames are stored as a boxed int, unlike the float rates.
            if (!String.IsNullOrWhiteSpace(input) && int.TryParse(input, out maxFramesDropped))
                Thresholds.Add(new Threshold(ThresholdType.MaxFramesDropped, maxFramesDropped));
            input = MaxPacketLossInput.Text;
            if (!String.IsNullOrWhiteSpace(input) && float.TryParse(input, out maxPacketLossRatio))
                Thresholds.Add(new Threshold(ThresholdType.MaxPacketLossRatio, maxPacketLossRatio));

            // The list follows the fixed order of the inputs and holds at most one entry per type.
            return Thresholds;
        }
    }

    public struct Threshold
    {
        public readonly ThresholdType Type;
        /// <summary>
        /// Value is boxed, so consumers must unbox it to float, int or TimeSpan according to Type.
        /// </summary>
        public readonly Object Value;

        public Threshold(ThresholdType type, Object value)
        {
            Type = type;
            Value = value;
        }
    }
}
