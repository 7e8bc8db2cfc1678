/*
 * One message: a code naming the command or reply, and its text payload.
 */
using System;

namespace OraHost;

[Serializable]
public class OraMessage
{
    public required string Code { get; set; }
    public required string Data { get; set; }

    public override string ToString()
    {
        return $"Code='{Code}', Data='{Data}'";
    }
}
