// Stands in for the TSWizards wizard library (BaseWizard, BaseStep and their step list and event data), outside code
// that the host's and plug-ins' wizards derive from and that the source does not hold. Compiled into MelnoZa.Common.
using System.Collections;

namespace TSWizards
{
    /// <summary>
    /// The steps of a wizard by name; enumerates as <see cref="DictionaryEntry"/>, a missing name gives null.
    /// </summary>
    public class StepCollection : DictionaryBase
    {
        public BaseStep this[string name]
        {
            get { return (BaseStep)Dictionary[name]; }
            set { Dictionary[name] = value; }
        }

        public void Add(string name, BaseStep step)
        {
            Dictionary.Add(name, step);
        }

        public bool Contains(string name)
        {
            return name != null && Dictionary.Contains(name);
        }

        public void Remove(string name)
        {
            Dictionary.Remove(name);
        }
    }
}
