using System;

namespace Crosstales.BWF.Model.Enum
{
   /// <summary>List of available manager masks.</summary>
   [Flags]
   public enum ManagerMask
   {
      /// <summary>Nothing is allowed to be checked or replaced by the manager.</summary>
      None = 0,
      /// <summary>Everything is allowed to be checked or replaced by the manager.</summary>
      All = 1,
      /// <summary>Bad words are allowed to be checked or replaced by the manager.</summary>
      BadWord = 2,
      /// <summary>Domains are allowed to be checked or replaced by the manager.</summary>
      Domain = 4,
      /// <summary>Capitalization are allowed to be checked or replaced by the manager.</summary>
      Capitalization = 8,
      /// <summary>Punctuations are allowed to be checked or replaced by the manager.</summary>
      Punctuation = 16
   }
}
