/*
 * Wraps the SAPI text-to-speech COM object: SpVoice creates it by ProgID and forwards rate, volume
 * and speech calls through the late-bound ISpeechVoice interface.
 */
using System;
using System.Runtime.InteropServices;

namespace DotNetSpeech
{
    /// <summary>
    /// Declared as IDispatch, so each call is resolved at run time by the DispId values below
    /// rather than by vtable position.
    /// </summary>
    [ComImport, Guid("269316D8-57BD-11D2-9EEE-00C04F797396"), TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISpeechVoice
    {
        int Rate { [DispId(5)] get; [param: In] [DispId(5)] set; }
        int Volume { [DispId(6)] get; [param: In] [DispId(6)] set; }

        [DispId(12)]
        int Speak([In, MarshalAs(UnmanagedType.BStr)] string Text, [In] SpeechVoiceSpeakFlags Flags = SpeechVoiceSpeakFlags.SVSFDefault);
    }

    /// <summary>
    /// SAPI 语音对象（SAPI.SpVoice），只声明了3个成员，故按 DispId 调用
    /// </summary>
    public class SpVoice
    {
        /// <summary>
        /// Created when SpVoice is constructed. Passing true to GetTypeFromProgID makes
        /// construction throw if SAPI.SpVoice is not registered.
        /// </summary>
        private ISpeechVoice m_voice = (ISpeechVoice)Activator.CreateInstance(Type.GetTypeFromProgID("SAPI.SpVoice", true));

        public int Rate { get { return m_voice.Rate; } set { m_voice.Rate = value; } }
        public int Volume { get { return m_voice.Volume; } set { m_voice.Volume = value; } }

        public int Speak(string Text, SpeechVoiceSpeakFlags Flags = SpeechVoiceSpeakFlags.SVSFDefault)
        {
            return m_voice.Speak(Text, Flags);
        }
    }

    /// <summary>
    /// Bit flags that can be combined. SVSFDefault (0) speaks synchronously, while SVSFlagsAsync
    /// returns before speech finishes.
    /// </summary>
    public enum SpeechVoiceSpeakFlags
    {
        SVSFDefault = 0,
        SVSFlagsAsync = 1,
        SVSFPurgeBeforeSpeak = 2,
        SVSFIsFilename = 4,
        SVSFIsXML = 8,
        SVSFIsNotXML = 0x10,
        SVSFPersistXML = 0x20,
        SVSFNLPSpeakPunc = 0x40,
        SVSFNLPMask = 0x40,
        SVSFVoiceMask = 0x7f,
        SVSFUnusedFlags = -128
    }
}
