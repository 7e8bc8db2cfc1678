/*
 * One shared CultureInfo for US English, created when the class is first used.
 */
using System.Globalization;

namespace CalnoVia.Utility;

public static class Cultures
{
    public static readonly CultureInfo EnUs = new("en-us");
}
