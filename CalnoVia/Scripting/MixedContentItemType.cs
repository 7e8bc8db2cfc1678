namespace CalnoVia.Scripting
{
    public enum MixedContentItemType
    {
        Literal, // Text outside any script block, kept exactly as it is
        Variable, // <%[variable]%> - the contents of the variable
        Script, // <% script %> Just run this script
        /// <summary>
        /// The script's value is emitted in place of the block.
        /// </summary>
        EqualScript, // <%=string %> Run this script 
    }
}
