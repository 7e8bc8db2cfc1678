namespace CalnoVia.Genealogy
{
    using System.Collections.Generic;
    using CalnoVia.VariableFormatter;

    /// <summary>
    /// A <see cref="IRoleTemplate"/> wrapper for a string.
    /// </summary>
    public class RoleTemplateString : IRoleTemplate
    {
        private readonly List<IEmitter> _items;

        /// <summary>
        /// Instantiates a new instance of the <see cref="RoleTemplateString"/> class.
        /// </summary>
        public RoleTemplateString()
        {
            // A capacity of one holds the single emitter that a plain string template needs.
            _items = new List<IEmitter>(1);
        }

        /// <summary>
        /// Instantiates a new instance of the <see cref="RoleTemplateString"/> class.
        /// </summary>
        /// <param name="template">Template string for this instance. </param>
        public RoleTemplateString(string template)
            : this()
            => Template = template;

        /// <summary>
        /// Gets or sets the value indicating if a content section containing the
        /// template has been excluded or not.
        /// </summary>
        public bool Excluded { get; set; }

        /// <summary>
        /// Gets or sets the template string.
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// Gets the template items for the passed <see cref="IParser"/> instance.
        /// </summary>
        /// <param name="parser">A variable formatter parser instance.</param>
        /// <returns>List of emitters composing the template string. </returns>
        public List<IEmitter> GetItems(IParser parser) => _items;

        /// <summary>
        /// Resets the template; a string template keeps no state to reset.
        /// </summary>
        public void Reset()
        {
        }
    }
}
