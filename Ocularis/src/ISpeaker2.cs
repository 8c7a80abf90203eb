/*
 * Audio output calls that begin and end talking and send audio as raw byte arrays.
 */
namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ISpeaker2
    {
        void BeginTalk();

        void EndTalk();

        void SendAudioData(byte[] bytes);
    }
}
