/*
 * Stores a zero-based index into a string list, reusing IntOption's option plumbing but keeping
 * its own index field, and edits it with a pick-only ComboBox. The index is set through Value
 * (integers only, checked against List), by matching a string in SetStringValue, or by the user
 * through the combo box; of these, only the selection handler raises OnChanged.
 */
using System;
using System.Windows.Forms;
using MelnoZa.Common.Properties;
using Velbebex.Common;

namespace MelnoZa.Common.Options
{
    public class ListOption : IntOption
    {
        /// <summary>
        /// Shadows IntOption's private value; inherited members such as DefaultValue keep using
        /// IntOption's fields.
        /// </summary>
        private int value;
        private string[] list = Array.Empty<string>();

        public ListOption(string name, string[] list) : this(name, list, 0) { }
        public ListOption(string name, string[] list, int defaultValue) : this(name)
        {
            // List must be assigned before Value, because the Value setter checks the index
            // against List.Length; with an empty list every index is rejected.
            List = list;
            // Value is range-checked first, then DefaultValue receives the same int through
            // IntOption's setter.
            DefaultValue = Value = defaultValue;
        }

        protected ListOption(string name) : base(name) { List = new string[0]; }

        public override object? Value { get => value;
            set {
                int? n;
                try
                {
                    // Unboxing to int? succeeds only for a boxed int or null, so a string or long
                    // ends up as NotSupportedException.
                    n = (int?)value;
                }
                catch (Exception e)
                {
                    Tracer.WriteException(e, true);
                    throw new NotSupportedException("The list value is not supported from a " + value?.GetType().Name +
                        ". The value has to be an integer in the " + GetType().Name);
                }
                // A null value leaves n empty and falls through to the out-of-range exception.
                if (n is not null)
                {
                    var n1 = n.Value;
                    // With three items, 2 is accepted and 3 throws.
                    if (n1 > -1 && n1 < List.Length)
                    {
                        this.value = n1;
                        return;
                    }
                }
                throw new ArgumentOutOfRangeException("The provided value has to be equal or higher to 0 and lower than the number of the list members.");
            }
        }

        public string[] List { get => list; protected set => list = value; }

        /// <summary>
        /// Creates a combobox control controling the list values.
        /// </summary>
        public override Control CreateControl()
        {
            var c = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList };
            Control = c;
            c.Items.AddRange(List);
            c.SelectedIndexChanged += ControlSelectedIndexChanged;
            // No item is selected here; UpdateControl sets the selection.
            return c;
        }

        public override void UpdateControl()
        {
            if (Control is ComboBox control)
            {
                // Setting SelectedIndex to the stored index raises SelectedIndexChanged, but the
                // handler sees no difference and raises nothing.
                if (value < control.Items.Count)
                    control.SelectedIndex = value;
                else
                {
                    // A stored index past the items falls back to the default index, then to the
                    // first item.
                    if (DefaultValue is int i && i < control.Items.Count)
                        control.SelectedIndex = i;
                    else if (control.Items.Count > 0)
                    {
                        control.SelectedIndex = 0;
                    }
                }
            }
        }

        public void SetStringValue(string str)
        {
            // Compares with ordinal equality, takes the first match and refreshes the control
            // without raising OnChanged.
            for (int i = 0; i < List.Length; ++i)
            {
                if (str == List[i])
                {
                    value = i;
                    UpdateControl();
                    return;
                }
            }
            throw new ArgumentException("Didn't find the string \"" + str + "\" in the option list.", nameof(str));
        }
        public string? GetStringValue() { return List[value]; }

        protected override void OnEnabledChanged()
        {
            if (Control is not null)
                Control.Enabled = Enabled;
            base.OnEnabledChanged();    // let the rest to be done
        }

        protected virtual void ControlSelectedIndexChanged(object? sender, EventArgs e)
        {
            // Acts only when the selection differs from the stored index, so selections made by
            // UpdateControl do not re-raise OnChanged.
            if (Control is ComboBox c)
                if (value != c.SelectedIndex)
                {
                    // Old and new list strings are traced before the index is overwritten.
                    TraceValueChangedByUI(List[value], List[c.SelectedIndex]);
                    value = c.SelectedIndex;
                    OnChanged();
                }
        }
    }
}
