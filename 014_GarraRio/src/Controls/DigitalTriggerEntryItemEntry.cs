/*
 * A one-character entry box for a digital trigger pattern. It accepts only the digits 0 and 1,
 * whether typed or pasted, and stores its value in its own Property dependency property instead of
 * TextBox.Text. Keyboard navigation is taken over in the preview key handler. Arrow keys, space
 * and backspace never move focus directly; they raise the tunnelling PointChanged event carrying
 * the neighbouring Index, so an ancestor decides which entry gets focus. Delete only sets the
 * DeletePoint flag, and the paste hook stays attached only while the control is loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using Velbebex.MVVM.Extensions;
using GarraRio.Wpf.Triggers.Properties.DigitalTrigger;
using System.Text.RegularExpressions;

namespace GarraRio.Wpf.Controls
{
    internal sealed class DigitalTriggerEntryItemEntry : TextBox
    {
        /// <summary>
        /// Hides the inherited TextProperty with a new static field of the same name, so GetValue
        /// and SetValue in the Property wrapper act on this property and not on TextBox.Text.
        /// </summary>
        public new static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<DigitalTriggerEntryItemEntry>(record => record.Property),
            typeof (string),
            typeof (DigitalTriggerEntryItemEntry));

        public string Property
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty DeletePointProperty = DependencyProperty.Register(
           ExpressionExtensions.GetPropertyNameFromTypedExpression<DigitalTriggerEntryItemEntry>(record => record.DeletePoint),
           typeof (bool),
           typeof (DigitalTriggerEntryItemEntry));

        public bool DeletePoint
        {
            get { return (bool)GetValue(DeletePointProperty); }
            set { SetValue(DeletePointProperty, value); }
        }

        /// <summary>
        /// The field is private but Index has a public wrapper; MoveToItem adds or subtracts one
        /// from this value to name the neighbouring entry.
        /// </summary>
        private static readonly DependencyProperty IndexProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<DigitalTriggerEntryItemEntry>(record => record.Index),
            typeof(int),
            typeof(DigitalTriggerEntryItemEntry));

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        /// <summary>
        /// Tunnel routing sends the event from the root of the tree down to the raising control, so
        /// its ancestors see it before the control itself does.
        /// </summary>
        public static readonly RoutedEvent PointChangedEvent = EventManager.RegisterRoutedEvent(
            "PointChanged",
            RoutingStrategy.Tunnel,
            typeof(RoutedEventHandler),
            typeof(DigitalTriggerEntryItemView));

        public event RoutedEventHandler PointChanged
        {
            add { AddHandler(PointChangedEvent, value); }
            remove { RemoveHandler(PointChangedEvent, value); }
        }

        public DigitalTriggerEntryItemEntry()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Adding the paste hook on Loaded and removing it on Unloaded ties it to the control's
            // presence in the visual tree.
            DataObject.AddPastingHandler(this, OnPaste);
        }
        
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DataObject.RemovePastingHandler(this, OnPaste);
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            string text = e.Text;
            
            switch (text)
            {
                case "0":
                case "1":

                    // A typed digit replaces the whole value instead of appending to it, then
                    // focus is handed on; typing "1" at Index 2 stores "1" and raises PointChanged
                    // for index 3.
                    this.Property = text;
                    this.MoveToItem(true);

                    e.Handled = true;

                    break;
                default:
                    //The event is marked as not handled. The event is passed to the next event handler,
                    //which can be an attached event handler or an implementing class's override.
                    break;
            }

            base.OnTextInput(e);
        }

        /// <summary>
        /// this method is very important!
        /// 
        /// we need to stop the control handling the focus movement,
        /// so we need to fake all the focus movement by
        /// handling this event ourselfs.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Each listed key is marked handled before base runs, and any other key passes through
            // unhandled.
            switch (e.Key)
            {
                case Key.Back:
                    {
                        //move back to the previous item only if there was no text left on this one
                        var isStringEmpty = this.Property;
                        this.Property = string.Empty;

                        e.Handled = true;

                        // With value "1" at Index 3, the first Backspace only clears the value;
                        // the second finds it already empty and raises PointChanged for index 2
                        // with keyboard focus requested.
                        if (isStringEmpty == string.Empty) MoveToItem(false, true);
                    }
                    break;
                case Key.Delete:
                {
                    // This only raises the flag for whatever is bound to it; nothing in this
                    // control sets it back to false.
                    this.DeletePoint = true;
                    e.Handled = true;
                    
                    break;
                }
                case Key.Right:
                    {
                        e.Handled = true;
                        MoveToItem(true);
                        break;
                    }
                case Key.Left:
                    {
                        e.Handled = true;
                        MoveToItem(false);
                        break;
                    }
                case Key.Space:
                {
                    // Space leaves this slot empty and moves forward, unlike a digit, which fills
                    // it first.
                    this.Property = string.Empty;
                    e.Handled = true;
                    MoveToItem(true);
                    break;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// method to toggle focus to previous or next index item
        /// </summary>
        /// <param name="next">to the next item</param>
        private void MoveToItem(bool next, bool setKeyboardFocus = false)
        {
            // The target index is not clamped here; going back from Index 0 yields -1.
            var newItemIndex = next ? Index + 1 : Index - 1;

            // The args carry the target index and whether keyboard focus is wanted, and raising
            // them here makes the event tunnel down to this control.
            var eventArg = new ItemDeleteEventArgs(PointChangedEvent, newItemIndex, setKeyboardFocus);
            
            RaiseEvent(eventArg);
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Non-text clipboard data returns early without cancelling, which leaves that paste to
            // the base TextBox.
            if (!(e.SourceDataObject.GetData(DataFormats.UnicodeText) is string text))
                return;
            
            // Keeps only the characters 0 and 1, so "10a1 0" becomes "1010"; the result can be
            // empty or longer than one character.
            string pastedText = Regex.Replace(text, "[^0-1]", "");

            // Cancelling the built-in insertion makes the filtered text replace the value instead
            // of being merged at the caret.
            e.CancelCommand();
            this.Property = pastedText;
        }

        public void FocusEntry(bool deleteValue)
        {
            // When true, the value is cleared before focusing, so the entry starts empty.
            if (deleteValue)
            {
                this.Property = string.Empty;
            }

            Focus();
        }
    }
}
