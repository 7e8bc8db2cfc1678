/*
 * Exception whose message reports that the given name was used before initialization.
 */
using System;

namespace CalnoVia.Utility;

public class InitializationException : Exception
{
   public InitializationException(string name) : base(GetMessage(name))
   {
   }

   private static string GetMessage(string name)
   {
      return "Attempt to use " + name + " before initialization";
   }
}
