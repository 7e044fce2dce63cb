/*
 * Holds the Tts pitch and rate bounds as public static ints: pitch runs from -100 to 100 with
 * default 0, and rate from 0 to 200 with default 100.
 */
namespace Soltanix.Mobile.Core.ViewModels.Mediathek
{
    public static class TtsPresets
    {
        #region Pitch

        public static int TtsPitchMin = -100;
        
        public static int TtsPitchMax = 100;

        public static int TtsPitchDefault = 0;

        #endregion

        #region Rate

        public static int TtsRateMin = 0;
        
        public static int TtsRateMax = 200;
        
        public static int TtsRateDefault = 100;

        #endregion
    }
}
