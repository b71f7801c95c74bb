namespace Crosstales.BWF.Model.Enum
{
   /// <summary>Supported modes for bad words replacement.</summary>
   public enum ReplaceMode
   {
      /// <summary>
      /// Default is 0, so an uninitialized ReplaceMode means Default.
      /// </summary>
      Default,
      NonLettersOrDigits,
      LeetSpeak,
      LeetSpeakAdvanced,
   }
}
