/***************************************************/
// CSoundTTS.cs
// 功能：语音播报，文本朗读及声音文件播放（SAPI）
/***************************************************/
using System;

namespace SYS_Library
{
    public class CSoundTTS
    {
        /// <summary>
        /// Static, so one voice is shared by all callers; each constructor call replaces it, and
        /// the static methods need an instance created first.
        /// </summary>
        private static DotNetSpeech.SpVoice m_SpVoice;

        public CSoundTTS()
        {
            m_SpVoice = new DotNetSpeech.SpVoice();
        }

        /// <summary>
        /// 朗读文本
        /// </summary>
        public static void SpeakTextSound(string strText, int nVolume, int nRate)
        {
            // The async flag makes Speak return at once while the text is spoken in the
            // background.
            Speak(strText, DotNetSpeech.SpeechVoiceSpeakFlags.SVSFlagsAsync, nVolume, nRate);
        }

        /// <summary>
        /// 播放声音文件
        /// </summary>
        public static void SpeakSoundfile(string strFile, int nVolume, int nRate)
        {
            // Without the async flag, this call blocks until the file finishes playing.
            Speak(strFile, DotNetSpeech.SpeechVoiceSpeakFlags.SVSFIsFilename, nVolume, nRate);
        }

        private static void Speak(string strText, DotNetSpeech.SpeechVoiceSpeakFlags svsf, int nVolume, int nRate)
        {
            try
            {
                // Volume and rate are set on the shared voice for every call, so the last caller's
                // values apply. If no instance was ever created, the null voice throws here, and
                // the error is logged instead of thrown.
                m_SpVoice.Volume = nVolume;
                m_SpVoice.Rate = nRate;
                m_SpVoice.Speak(strText, svsf);
            }
            catch (Exception ex)
            {
                string error = "SpeakTextSound error:" + ex.Message;
                LogClass.G_WriteLogFile(error);
            }
        }
    }
}
