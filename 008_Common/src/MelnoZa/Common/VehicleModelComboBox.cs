/*
 * A sorted combo box listing the models of a Make, with type-ahead completion and name-based
 * selection. Setting Make reloads the list and selects the first model. Typing completes the text
 * to the first matching model name. Enter or leaving the control resolves the typed text to a
 * model, and offers to add unknown names to the make's models. SelectedModelChanged is raised on
 * index changes and after every resolution.
 */
using Velbebex.Common;
using static Velbebex.Common.VehicleLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MelnoZa.Common
{
    public class VehicleModelComboBox : ComboBox
    {
        /// <summary>
        /// Set while SetSelectedItem runs, so that OnLostFocus, which may fire while its message
        /// box is open, does not resolve the text a second time.
        /// </summary>
        private bool _alreadyProcessingText;
        private Make _make;
        /// <summary>
        /// Reset to true on every key down and cleared by Backspace or Space, so only the next text
        /// update after those keys skips completion.
        /// </summary>
        private bool _autoComplete;
        private EventHandler _selectedModelChanged;
        public VehicleModelComboBox()
        {
            _autoComplete = true;
            base.Sorted = true;
        }
        public event EventHandler SelectedModelChanged
        {
            add
            {
                // Lock-free add: combines with the handler that was read, and retries if another
                // thread changed the field before CompareExchange. Remove works the same way.
                EventHandler priorHandler = _selectedModelChanged;
                EventHandler comparand;
                do
                {
                    comparand = priorHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, value);
                    priorHandler = Interlocked.CompareExchange(ref _selectedModelChanged, newHandler, comparand);
                }
                while (priorHandler != comparand);

            }
            remove
            {
                EventHandler priorHandler = _selectedModelChanged;
                EventHandler comparand;
                do
                {
                    comparand = priorHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, value);
                    priorHandler = Interlocked.CompareExchange(ref _selectedModelChanged, newHandler, comparand);
                }
                while (priorHandler != comparand);
            }
        }
        /// <summary>
        /// Imposta il make corrente.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Make Make
        {
            set
            {
                // OnMakeChanged runs only for a different instance, but the list is always
                // rebuilt. Setting the same make again therefore resets the selection to the first
                // model.
                if (_make != value)
                {
                    _make = value;
                    OnMakeChanged(this, EventArgs.Empty);
                }
                RefreshList();
            }
        }
        /// <summary>
        /// Ottiene il modello corrente o imposta quello.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Model SelectedModel
        {
            get
            {
                return SelectedItem as Model;
            }
            set
            {
                SelectedItem = value;
            }
        }
        protected override void OnLostFocus(EventArgs e)
        {
            string item = Text.Trim();
            if (!_alreadyProcessingText)
            {
                // Typed text with no selection is resolved by name. With a selection, any edits
                // are replaced by the selected item's text.
                if (SelectedItem == null)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        SetSelectedItem(item);
                    }
                }
                else
                {
                    this.Text = SelectedItem.ToString();
                }
            }

            base.OnLostFocus(e);
        }
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            RaiseSelectedModelChanged(this, EventArgs.Empty);
        }
        protected void RefreshList()
        {
            // With models present, selecting index 0 also raises SelectedModelChanged through
            // OnSelectedIndexChanged. An empty list or no make leaves the text blank.
            base.Items.Clear();
            if (_make != null)
            {
                Items.AddRange(_make.Models.ToArray());

                if (Items.Count > 0)
                    this.SelectedIndex = 0;
                else
                    this.Text = string.Empty;
            }
            else
                this.Text = string.Empty;
        }
        /// <summary>
        /// Rebuilds the list like RefreshList but reselects the given model instead of the first
        /// one.
        /// </summary>
        protected void RefreshList(Model model)
        {
            base.Items.Clear();
            if (_make != null)
            {
                Items.AddRange(_make.Models.ToArray());
                // Select the previously selected model again
                this.SelectedItem = model;
            }
            else
                this.Text = string.Empty;
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            _autoComplete = true;
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    break;
                case Keys.Enter:
                    SetSelectedItem(this.Text);
                    e.Handled = true;
                    break;
                default:
                    // If completion ran after Backspace, it would restore the selected suffix the
                    // user just deleted, and Space would be completed away.
                    if ((e.KeyCode == Keys.Back) || (e.KeyCode == Keys.Space))
                        _autoComplete = false;
                    break;
            }

            base.OnKeyDown(e);
        }
        protected virtual void OnMakeChanged(object semder, EventArgs args)
        {

        }
        protected override void OnTextUpdate(EventArgs e)
        {
            string lastText = Text.TrimStart();
            if (_autoComplete)
            {
                if (!string.IsNullOrEmpty(lastText))
                {
                    if (_make != null)
                    {
                        // For example, typing "Fo" with a first match "Focus" sets Text to "Focus"
                        // and calls Select(2, 3). That highlights "cus", so the next keystroke
                        // replaces it.
                        IEnumerable<Model> models = _make.Models.StartsWith(lastText);
                        if (models.Any())
                        {
                            Text = models.First().Name;
                            Select(lastText.Length, models.First().Name.Length - lastText.Length);
                        }
                        base.OnTextUpdate(e);
                        return;
                    }
                    // Typed text with no make shows an error, then falls through to clear the
                    // text.
                    MessageBox.Show(Properties.Resources.VehicleMakeIsNull,
                    Properties.Resources.ErrorMessage_Caption,
                    MessageBoxButtons.OK);
                }

                // Empty text (after TrimStart) or a missing make blanks the box, and
                // base.OnTextUpdate is not called on this path.
                Text = string.Empty;
                return;
            }

            base.OnTextUpdate(e);
        }
        private void SetSelectedItem(string itemName)
        {
            _alreadyProcessingText = true;
            itemName = itemName.Trim();

            if (itemName == string.Empty)
            {
                SelectedItem = null;
                this.Text = string.Empty;
            }
            else if (_make != null)
            {
                // The indexer looks up a model by exact name and gives null when none matches.
                Model item = _make.Models[itemName];
                if (item == null)
                {
                    string message = $"{Properties.Resources.MessagePart_CouldNotFindModel} '{itemName}' {Properties.Resources.MessagePart_QueryToAddLib}";
                    DialogResult result = MessageBox.Show(message, System.Windows.Forms.Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        // On Yes, the name is added to the make, the make is marked InLibrary, and
                        // the list is rebuilt with the new model selected.
                        _make.Models.Add(itemName);
                        _make.InLibrary = true;
                        item = _make.Models[itemName];
                        RefreshList(item);
                    }
                    else
                    {
                        SelectedItem = null;
                        this.Text = string.Empty;
                    }
                }
                else
                    SelectedItem = item;
            }

            _alreadyProcessingText = false;
            // Raised on every call, including when nothing changed or the make was null.
            RaiseSelectedModelChanged(this, EventArgs.Empty);
        }
        private void RaiseSelectedModelChanged(object sender, EventArgs e)
        {
            // Copying to a local means a handler removed on another thread after the null check
            // cannot cause a null call.
            EventHandler handler = _selectedModelChanged;
            if (handler is null)
                return;

            handler.Invoke(sender, e);
        }
    }
}
