namespace CalnoVia.Html;

/// <summary>
/// A delegation of replacing an email address mailbox and hostname with something.
/// </summary>
/// <param name="mailbox">Email address mailbox.</param>
/// <param name="host">Email address host name.</param>
public delegate string EmailReplacer(string mailbox, string host);
