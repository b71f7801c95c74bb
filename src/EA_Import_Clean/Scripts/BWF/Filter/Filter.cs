/*
 * Filter contract: a source list, a readiness flag, and text operations to find, list, replace,
 * mark and unmark matches, each narrowable by source name.
 */
using System.Collections.Generic;

namespace Crosstales.BWF.Filter
{
   /// <summary>Interface for all filters.</summary>
   public interface IFilter
   {
      List<Data.Source> Sources { get; }
      bool isReady { get; }

      bool Contains(string text, params string[] sourceNames);
      List<string> GetAll(string text, params string[] sourceNames);
      string ReplaceAll(string text, bool markOnly = false, string prefix = "", string postfix = "", params string[] sourceNames);
      /// <summary>
      /// Mark and Unmark default to the same prefix and postfix, so text marked with the defaults
      /// can be unmarked with the defaults.
      /// </summary>
      string Mark(string text, bool replace = false, string prefix = "<b><color=red>", string postfix = "</color></b>", params string[] sourceNames);
      string Unmark(string text, string prefix = "<b><color=red>", string postfix = "</color></b>");
   }
}
