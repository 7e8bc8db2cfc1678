using System.Collections.Generic;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy {
    ///<summary>State of citation-related records, such as an active master source record.</summary>
    public class CitationContext {

        //--Constants
        private const int kInitialStackCapacity = 8;

        //--Fields
        private Stack<CitationReferences> stack;

        ///<summary>Initialize a new citation context</summary>
        public CitationContext() {
            // Capacity is only a starting size; the stack grows as needed, so deeper nesting of
            // contexts still works.
            this.stack = new Stack<CitationReferences>(CitationContext.kInitialStackCapacity);
            } //End constructor

        //--Public methods
        ///<summary>Start a new citation context</summary>
        public CitationReferences NewContext(PropertiesContext propertiesContext) {
            // Each new context takes its own properties context and goes on top, so it becomes
            // what CurrentContext returns until released.
            CitationReferences newcr = new CitationReferences(CitationRepository.GetCitationRepositories(propertiesContext));
            this.stack.Push(newcr);
            return newcr;
            } //End method

        ///<summary>Current citation context</summary>
        public CitationReferences CurrentContext() { return this.stack.Peek(); }

        ///<summary>Close a citation context</summary>
        public CitationReferences ReleaseContext() {
            // Pop throws on an empty stack, so every release must match an earlier NewContext
            // call.
            this.stack.Pop();
            // Returns the context now in force again, or null once the outermost one is closed.
            if (this.stack.Count > 0) { return this.stack.Peek(); }
            return null;
            } //End method

        } //End class

    } //End namespace
