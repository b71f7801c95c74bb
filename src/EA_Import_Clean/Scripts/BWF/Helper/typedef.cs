/*
 * Callback signatures for contains, get-all and replace-all results, each passing the original
 * text along with its outcome.
 */
using Crosstales.BWF.Model.Enum;
using System.Collections.Generic;

namespace Crosstales.BWF
{
   public delegate void ContainsComplete(string originalText, bool containsBadWords);
   public delegate void GetAllComplete(string originalText, List<string> badWords);
   public delegate void ReplaceAllComplete(string originalText, string cleanText);
}
