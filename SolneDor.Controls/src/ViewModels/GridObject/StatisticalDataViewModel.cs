/*
 * Holds the text shown in a tile's video statistics display. OnStatisticInfoChanged moves itself
 * onto the thread DelegateUtils grants access to and refreshes codec, size and frame-rate text
 * from the camera grid object. When the frame is a successful XML statistic frame, it also
 * deserializes a StatisticalData record and formats its values into the remaining properties.
 * RenderingFPS is the one numeric input, and its setter reformats the rendering text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.GridObject
{
    public class StatisticalDataViewModel : ObservableObject
    {
        private string _videoInfoTextSizeAndCodec = string.Empty;
        private string _videoInfoRenderingFPSText = "";
        private string _videoInfoDecodingFPSText = "";
        private string _statInfoVideoFPSText = "";
        private string _statInfoVideoBandwithText = "";
        private string _statInfoAudioFPSText = "";
        private string _statInfoAudioBandwithText = "";
        private string _statInfoPacketLossText = "";
        private string _statInfoMaxJitterText = "";
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private float _renderingFPS;

        /// <summary>
        /// This property and VideoInfoRenderingFPSText hand Set to DelegateUtils.BeginInvoke rather
        /// than calling it directly as the other properties do. Set raises the change notification
        /// only when the value differs.
        /// </summary>
        public string VideoInfoTextSizeAndCodec
        {
            get { return _videoInfoTextSizeAndCodec; }
            set
            {
                DelegateUtils.BeginInvoke(
                    (
                 () => Set(() => VideoInfoTextSizeAndCodec, ref _videoInfoTextSizeAndCodec, value)
                    ));
            }
        }

        public string VideoInfoRenderingFPSText
        {
            get { return _videoInfoRenderingFPSText; }
            set
            {
                DelegateUtils.BeginInvoke(
                    (
                 () => Set(() => VideoInfoRenderingFPSText, ref _videoInfoRenderingFPSText, value)
                    ));
            }
        }

        public string VideoInfoDecodingFPSText
        {
            get { return _videoInfoDecodingFPSText; }
            set { Set(() => VideoInfoDecodingFPSText, ref _videoInfoDecodingFPSText, value); }
        }

        public string StatInfoVideoFPSText
        {
            get { return _statInfoVideoFPSText; }
            set { Set(() => StatInfoVideoFPSText, ref _statInfoVideoFPSText, value); }
        }

        public string StatInfoVideoBandwithText
        {
            get { return _statInfoVideoBandwithText; }
            set { Set(() => StatInfoVideoBandwithText, ref _statInfoVideoBandwithText, value); }
        }

        public string StatInfoAudioFPSText
        {
            get { return _statInfoAudioFPSText; }
            set { Set(() => StatInfoAudioFPSText, ref _statInfoAudioFPSText, value); }
        }

        public string StatInfoAudioBandwithText
        {
            get { return _statInfoAudioBandwithText; }
            set { Set(() => StatInfoAudioBandwithText, ref _statInfoAudioBandwithText, value); }
        }

        public string StatInfoPacketLossText
        {
            get { return _statInfoPacketLossText; }
            set { Set(() => StatInfoPacketLossText, ref _statInfoPacketLossText, value); }
        }

        public string StatInfoMaxJitterText
        {
            get { return _statInfoMaxJitterText; }
            set { Set(() => StatInfoMaxJitterText, ref _statInfoMaxJitterText, value); }
        }

        /// <summary>
        /// Stores the raw value and updates the text with one decimal, e.g. 24.96 becomes "25.0";
        /// the alignment of 1 adds no padding to such values.
        /// </summary>
        public float RenderingFPS
        {
            get { return _renderingFPS; }
            set
            {
                _renderingFPS = value;
                VideoInfoRenderingFPSText = $"{RenderingFPS,1:0.0}";
            }
        }

        public void OnStatisticInfoChanged(MediaFrame statisticFrame, ICameraGridObject cameraGridObject)
        {
            // When called off the permitted thread, the call is re-queued through BeginInvoke with
            // the same arguments and this invocation returns; the work runs in the re-entered
            // call.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(new Action<MediaFrame, ICameraGridObject>(this.OnStatisticInfoChanged), statisticFrame, cameraGridObject);
                return;
            }
            try
            {
                // These three are set on every call, even when the frame carries no statistics.
                VideoInfoTextSizeAndCodec = $"{cameraGridObject.Codec} | {cameraGridObject.ImageWidth}x{cameraGridObject.ImageHeight}";
                VideoInfoDecodingFPSText = $"{cameraGridObject.RenderFPS,1:0.0}";
                VideoInfoRenderingFPSText = $"{RenderingFPS,1:0.0}";

                // Other frame types or a non-OK result leave the stream statistics unchanged.
                if (statisticFrame.Result == Error.OK &&
                    statisticFrame.FrameType == FrameType.XMLStatistic)
                {
                    // FrameData is cast to byte[], so it must hold the serialized XML bytes.
                    var mem = new MemoryStream((byte[])statisticFrame.FrameData);
                    var xmlSerializer = new XmlSerializer(typeof(StatisticalData));
                    var deserializedStats =
                        (StatisticalData)xmlSerializer.Deserialize(mem);

                    // Frame rates are divided by 1000, e.g. 25000 gives "25.0". Bandwidths are
                    // divided by 1024 and truncated, e.g. 2049000 gives 2000.97, shown as "2000".
                    // Packet loss is divided by 1000 with two decimals, e.g. 250 gives "0.25", and
                    // jitter is shown as it is.
                    StatInfoVideoFPSText = (deserializedStats.FpsVideo / 1000.0f).ToString("0.0");
                    StatInfoVideoBandwithText = ((int)(deserializedStats.BiTVideo / 1024.0f)).ToString();
                    StatInfoPacketLossText = (deserializedStats.PaketLossRatio / 1000.0f).ToString("0.00");
                    StatInfoMaxJitterText = deserializedStats.MaxJitter.ToString();
                    StatInfoAudioBandwithText = ((int)(deserializedStats.BiTAudio / 1024.0f)).ToString();
                    StatInfoAudioFPSText = (deserializedStats.FpsAudio / 1000.0f).ToString("0.0");
                    mem.Close();
                }
            }
            catch (System.Exception exc)
            {
                // Any failure, such as a cast or XML error or a null camera grid object, is logged
                // as a warning. Properties set before the failure keep their new values, and later
                // ones keep their old values.
                Log.Warn(nameof(OnStatisticInfoChanged), "Parsing of XML failed: " + exc.GetBaseException().Message);
            }
        }
    }
}
